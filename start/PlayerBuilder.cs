// The player as the game's prefab holds it: a body model, the abilities as child objects (Animal finds them
// with GetComponentsInChildren), and in the game its controller, body and trigger. One builder for both scenes.
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The player at the origin. In the menu it is a preview: no controller or body (nothing falls), and
    /// Animal/Player switch off every ability but the customize ones there. The game scene wires the HUD
    /// (stat bars, ability buttons) to the abilities before the scene wakes.
    /// </summary>
    public static Player BuildPlayer(bool inMenu)
    {
        var go = Build.Node("Player");
        go.tag = "Player";
        var player = go.AddComponent<Player>();
        player.side = Animal.Side.Ally;
        player.size = 1.5f;
        // The abilities' numbers come from the book's sheet "PlayerAbilities" (the object's name + "Abilities").
        player.useCloudData = true;
        // Turning follows the stick one to one.
        SetField(player, "joystickXMoveCurve", new AnimationCurve(new Keyframe(-1f, -1f), new Keyframe(1f, 1f)));

        var model = Build.Node("Model", go.transform);
        model.AddComponent<Animator>();
        var body = model.AddComponent<SkinnedMeshRenderer>();
        body.sharedMaterial = Build.Material("SkinBrown");

        if (!inMenu)
        {
            if (RigidbodyBody)
            {
                var capsule = go.AddComponent<CapsuleCollider>();
                capsule.center = new Vector3(0f, 1f, 0f);
                capsule.radius = 0.5f;
                capsule.height = 2f;
            }
            else
            {
                var cc = go.AddComponent<CharacterController>();
                cc.center = new Vector3(0f, 1f, 0f);
                cc.radius = 0.5f;
                cc.height = 2f;
            }
            // Kept for Health: death freezes it, Resurrect frees it. The rigidbody variant is moved by it.
            var rb = go.AddComponent<Rigidbody>();
            rb.isKinematic = !RigidbodyBody;
            rb.useGravity = RigidbodyBody;
            rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        }

        // What the mouth touches: food, water, home, animals in front.
        var triggerGo = Build.Node("Trigger", go.transform);
        // Low enough for food on the ground and for the water under a floating (surfing) player.
        triggerGo.transform.localPosition = new Vector3(0f, 0.3f, 1f);
        var trigger = triggerGo.AddComponent<PlayerTriggerCollider>();
        if (!inMenu) triggerGo.AddComponent<SphereCollider>().isTrigger = true;
        // Rays (the hunt's look at its prey) pass through it.
        triggerGo.layer = LayerMask.NameToLayer("Ignore Raycast");

        var health = Ability<Health>(go, "Health");
        health.baseStats = health.maxValue = 100f;

        var satiety = Ability<Satiety>(go, "Satiety");
        satiety.baseStats = satiety.maxValue = 100f;
        satiety.baseRegeneration = -0.5f;

        var water = Ability<WaterStat>(go, "Water");
        water.baseStats = water.maxValue = 100f;
        water.baseRegeneration = -0.7f;

        var endurance = Ability<Endurance>(go, "Endurance");
        endurance.baseStats = endurance.maxValue = 100f;
        endurance.baseRegeneration = 10f;

        var sleepiness = Ability<Sleepinness>(go, "Sleepiness");
        sleepiness.baseStats = sleepiness.maxValue = 100f;
        sleepiness.baseRegeneration = -0.4f;

        var move = Ability<MoveAbility>(go, "Move");
        move.moveSpeed = 5f;   // the inspector's, replaced by the book's (4)
        move.rotateSpeed = 120f;
        move.layerMask = 1 << LayerMask.NameToLayer("Ground");

        var attack = Ability<AttackAbility>(go, "Attack");
        attack.trigger = trigger;
        attack.perLevelDamage = new[] { 8f, 9f, 10f, 11f, 12f, 13f };   // replaced by the book's
        attack.buttonSprite = Build.Sprite("Attack");

        var eat = Ability<EatAbility>(go, "Eat");
        eat.trigger = trigger;
        eat.buttonSprite = Build.Sprite("Eat");

        var drink = Ability<DrinkAbility>(go, "Drink");
        drink.trigger = trigger;
        // Its ray looks down just ahead of the trigger: walking in, the ray is over the water before the trigger
        // meets it (DrinkAbility checks the ray only when the trigger's contacts change).
        drink.transform.localPosition = new Vector3(0f, 0.5f, 1.6f);
        drink.raycastLayerMask = 1 << LayerMask.NameToLayer("Water");
        drink.buttonSprite = Build.Sprite("Drink");

        var sleep = Ability<SleepAbility>(go, "Sleep");
        sleep.triggerCollider = trigger;
        sleep.sleepSprite = sleep.buttonSprite = Build.Sprite("Sleep");

        var skin = Ability<CustomizeMaterialAbility>(go, "Skin");
        skin.selected = 0;
        skin.skins = new[] { Skin("SkinBrown"), Skin("SkinGrey"), Skin("SkinWhite") };
        PlayerAbilities(go);
        PlayerBotAbilities(go, trigger, inMenu);
        ShopAbilities(go);

        return player;
    }

    static T Ability<T>(GameObject player, string name) where T : Ability
    {
        return Build.Add<T>(name, player.transform);
    }

    static CustomizeMaterialAbility.Skin Skin(string material)
    {
        return new CustomizeMaterialAbility.Skin { materials = new[] { Build.Material(material) } };
    }

    /// <summary>A private [SerializeField] of a script, as the inspector sets it.</summary>
    static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
