// Scene 2, game: the other animals and what the fights need. Bot prefabs of each kind (Deer peaceful,
// Rabbit small prey, Wolf aggressive, Boar neutral, Boss, Car on its waypoints), BotManager with its areas
// of spawn points, the props (a Breakeable crate, a wall), the player's fight, carry and move-type
// abilities, and the `show` lines for them. The pack and the family (Female, Cub) are in GameSceneFamily.cs.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Areas sit apart from the start so that nothing bites a player who stays there: the meadow (deer), the
    /// burrow (rabbits) and the thicket (boars) west, the forest (wolves) north-east, the den (females)
    /// south-east, the boss's lair north, the road far south-east. Each area spawns its bots on points
    /// between 10 m and its far distance from the player; past that distance they go.
    /// </summary>
    static void BuildBots(Player player)
    {
        var go = Build.Node("BotManager");
        var manager = go.AddComponent<BotManager>();
        // Read at Awake (nothing uses the points yet).
        manager.allysPointsContainer = Points("AllyPoints", go.transform, new Vector3(0f, 0f, 6f), 2f, 3);
        manager.botAreas = new List<BotManager.BotArea>
        {
            Area("Meadow", go.transform, new Vector3(-30f, 0f, 20f), 6f, 4, 3, 90f, Prefab("Deer", Deer)),
            Area("Burrow", go.transform, new Vector3(-18f, 0f, 12f), 3f, 3, 2, 90f, Prefab("Rabbit", Rabbit)),
            Area("Thicket", go.transform, new Vector3(-25f, 0f, 40f), 3f, 3, 2, 90f, Prefab("Boar", Boar)),
            Area("Forest", go.transform, new Vector3(30f, 0f, 30f), 6f, 4, 2, 90f, Prefab("Wolf", Wolf)),
            Area("Den", go.transform, new Vector3(25f, 0f, -20f), 3f, 3, 2, 150f, Prefab("Female", Female)),
            Area("Lair", go.transform, new Vector3(0f, 0f, 55f), 0f, 1, 1, 150f, Prefab("Boss", Boss)),
            Area("Road", go.transform, CarRoute[0], 0f, 1, 1, 300f, Prefab("Car", Car))
        };
        // The lair is a fixed point on the map (the boss's own mark goes where it goes).
        manager.botAreas[5].pointsContainer.GetChild(0).gameObject.AddComponent<MapMarkCreater>().ObjectType = LegendPointType.Boss;
        // The boss is hidden, not removed, when far.
        manager.botAreas[5].destroyBotsOnDistance = false;

        var crate = Build.Node("Crate");
        crate.transform.position = new Vector3(0f, 0f, -5f);
        crate.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
        crate.AddComponent<MeshRenderer>().sharedMaterial = Build.Material("Crate");
        crate.AddComponent<Breakeable>().health = 20f;

        var wall = Build.Node("Wall");
        wall.layer = LayerMask.NameToLayer("Ground");
        wall.transform.position = new Vector3(0f, 3f, -14f);
        wall.AddComponent<BoxCollider>().size = new Vector3(10f, 6f, 1f);

        WirePlayerHud(player);
    }

    /// <summary>The car drives round these points (GamePrefabsSO.carPointsContainer, a prefab's children).</summary>
    static readonly Vector3[] CarRoute = { new Vector3(60f, 0f, -60f), new Vector3(90f, 0f, -60f), new Vector3(90f, 0f, -90f), new Vector3(60f, 0f, -90f) };

    /// <summary>What the bots and abilities take from the shared prefabs asset: allies, the egg, the car's route.</summary>
    static void BotAssets(GamePrefabsSO so)
    {
        so.allies = new[] { Prefab("Female", Female).GetComponent<Bot>(), Prefab("Cub", Cub).GetComponent<Bot>() };
        so.egg = Prefab("Egg", p => p.AddComponent<MeshRenderer>().sharedMaterial = Build.Material("Egg"));
        so.carPointsContainer = Prefab("CarPoints", p =>
        {
            for (int i = 0; i < CarRoute.Length; i++) Build.Node("CarPoint" + (i + 1), p.transform).transform.position = CarRoute[i];
        }).transform;
    }

    static BotManager.BotArea Area(string name, Transform parent, Vector3 centre, float radius, int points, int max, float far, GameObject prefab)
    {
        return new BotManager.BotArea
        {
            name = name,
            pointsContainer = Points(name + "Points", parent, centre, radius, points),
            minBotSpawnDistance = 10f,
            maxBotSpawnDistance = far,
            maxActiveBots = max,
            respawnSpeed = max,
            botsPrefabs = new[] { prefab.GetComponent<Bot>() }
        };
    }

    /// <summary>Points on a circle round the centre (the centre itself for a radius of 0).</summary>
    static Transform Points(string name, Transform parent, Vector3 centre, float radius, int count)
    {
        var container = Build.Node(name, parent).transform;
        for (int i = 0; i < count; i++)
        {
            float angle = i * 2f * Mathf.PI / count;
            Build.Node("Point" + (i + 1), container).transform.position = centre + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
        }
        return container;
    }

    // ---- bot prefabs ----

    /// <summary>
    /// A bot as its prefab holds it: a character controller, a body model, a trigger in front (what it
    /// bites and meets), a map mark high above it, and Health, Move, PathFind as child abilities. Its
    /// numbers come from the book's sheet "&lt;Name&gt;Abilities".
    /// </summary>
    static Bot BotBody(GameObject go, Animal.Side side, float size, float health, float speed, bool mark = true)
    {
        var bot = go.AddComponent<Bot>();
        bot.side = side;
        bot.size = size;
        bot.useCloudData = true;
        var cc = go.AddComponent<CharacterController>();
        cc.center = new Vector3(0f, 1f, 0f);
        var model = Build.Node("Model", go.transform);
        model.AddComponent<Animator>();
        model.AddComponent<SkinnedMeshRenderer>().sharedMaterial = Build.Material(go.name);
        var trigger = Build.Add<PlayerTriggerCollider>("Trigger", go.transform);
        trigger.transform.localPosition = new Vector3(0f, 1f, 1f);
        trigger.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        trigger.gameObject.AddComponent<SphereCollider>().isTrigger = true;
        if (mark) MapMark(bot);
        var hp = Ability<Health>(go, "Health");
        hp.baseStats = hp.maxValue = health;
        var move = Ability<MoveAbility>(go, "Move");
        move.moveSpeed = speed;
        move.rotateSpeed = 180f;
        Ability<PathFindAbility>(go, "PathFind");
        Ability<SplashBloodAbility>(go, "Blood");
        return bot;
    }

    /// <summary>
    /// The mark the map camera sees high above the bot (Animal keeps it over the bot). Allies and the boss
    /// get theirs from Bot.CreateMark instead.
    /// </summary>
    static void MapMark(Bot bot)
    {
        bot.mapMark = Build.Node("MapMark", bot.transform);
        bot.mapMark.transform.localPosition = new Vector3(0f, 30f, 0f);
        bot.mapMark.AddComponent<MeshRenderer>().sharedMaterial = Build.Material("MapMark");
    }

    static AttackAbility BotAttack(GameObject go, float damage)
    {
        var attack = Ability<AttackAbility>(go, "Attack");
        attack.trigger = go.transform.Find("Trigger").GetComponent<PlayerTriggerCollider>();
        attack.damage = damage;
        return attack;
    }

    static AgressiveAbility BotAggression(GameObject go, float radius)
    {
        var aggressive = Ability<AgressiveAbility>(go, "Aggressive");
        aggressive.triggerCollider = go.transform.Find("Trigger").GetComponent<PlayerTriggerCollider>();
        aggressive.agressiveRadius = radius;
        aggressive.letItGoRadius = radius + 10f;
        return aggressive;
    }

    static void Deer(GameObject go)
    {
        BotBody(go, Animal.Side.Enemie, 1f, 30f, 3f);
        Ability<PeacefulAbility>(go, "Peaceful");
    }

    /// <summary>
    /// Small prey, food once dead. Its body is a trigger: a lunge (HuntAbility) lands on it, where the player's
    /// body would be pushed off a solid one before reaching it.
    /// </summary>
    static void Rabbit(GameObject go)
    {
        BotBody(go, Animal.Side.Enemie, 0.5f, 10f, 3.5f);
        var body = go.GetComponent<CharacterController>();
        body.isTrigger = true;
        body.center = new Vector3(0f, 0.3f, 0f);
        body.radius = 0.3f;
        body.height = 0.6f;
        Ability<PeacefulAbility>(go, "Peaceful");
        var food = go.AddComponent<Food>();
        food.size = 0.5f;
        food.healthRestore = 10f;
        food.satietyRestore = 20f;
    }

    static void Wolf(GameObject go)
    {
        BotBody(go, Animal.Side.Enemie, 1.2f, 40f, 3f);   // its speed replaced by the book's (3.5)
        Ability<PeacefulAbility>(go, "Peaceful");
        BotAttack(go, 5f);
        BotAggression(go, 12f);
    }

    static void Boar(GameObject go)
    {
        BotBody(go, Animal.Side.Neutral, 1.4f, 50f, 3f);
        Ability<PeacefulAbility>(go, "Peaceful");
        BotAttack(go, 5f);
        BotAggression(go, 12f);
        Ability<NeutralAbility>(go, "Neutral");
    }

    static void Boss(GameObject go)
    {
        BotBody(go, Animal.Side.Enemie, 3f, 200f, 2.5f, false);
        BotAttack(go, 10f);
        BotAggression(go, 10f);
        Ability<BossAbility>(go, "Boss").letGoRadius = 15f;
    }

    /// <summary>A car: a solid body moved by its Rigidbody (it needs one), driving round the car points.</summary>
    static void Car(GameObject go)
    {
        var bot = go.AddComponent<Bot>();
        bot.side = Animal.Side.Neutral;
        bot.size = 4f;
        bot.useCloudData = true;
        go.AddComponent<Rigidbody>().mass = 1000f;
        var body = go.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, 0.75f, 0f);
        body.size = new Vector3(2f, 1.5f, 4f);
        var model = Build.Node("Model", go.transform);
        model.AddComponent<Animator>();
        model.AddComponent<MeshRenderer>().sharedMaterial = Build.Material("Car");
        MapMark(bot);
        var hp = Ability<Health>(go, "Health");
        hp.baseStats = hp.maxValue = 100f;
        var move = Ability<MoveAbility>(go, "Move");
        move.moveSpeed = 8f;
        move.rotateSpeed = 90f;
        Ability<PathFindAbility>(go, "PathFind").reachDistance = 3f;
        Ability<CarAbility>(go, "Drive");
    }

    // ---- the player's fight, carry and move-type abilities ----

    /// <summary>
    /// Added to the player (BuildPlayer) before the HUD makes a button per active ability; Around is a trigger
    /// all round the player for the super attack.
    /// </summary>
    static void PlayerBotAbilities(GameObject go, PlayerTriggerCollider trigger, bool inMenu)
    {
        var around = Build.Add<PlayerTriggerCollider>("Around", go.transform);
        around.transform.localPosition = new Vector3(0f, 1f, 0f);
        around.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        if (!inMenu)
        {
            var sphere = around.gameObject.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 3f;
            // WallMoveAbility casts from the front of a capsule lying along the body; the stand-in's capsules
            // stand upright, so a round one (its front is its centre) low in the body keeps its casts right.
            // A trigger: the controller is the body that others meet.
            if (go.GetComponent<CapsuleCollider>() == null)
            {
                var capsule = go.AddComponent<CapsuleCollider>();
                capsule.center = new Vector3(0f, 0.5f, 0f);
                capsule.height = 1f;
                capsule.isTrigger = true;
            }
        }

        var super = Ability<SuperAttackAbility>(go, "SuperAttack");
        super.triggerCollider = around;
        super.buttonSprite = Build.Sprite("SuperAttack");
        // It switches itself on in its Update (enough endurance), so its object stays on.
        super.disableAbilityItself = false;

        var hunt = Ability<HuntAbility>(go, "Hunt");
        hunt.enemyMask = 1 << 0;
        hunt.perLevelMultiplier = new[] { 1f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f };
        hunt.buttonSprite = Build.Sprite("Hunt");

        var venom = Ability<Venom>(go, "Venom");
        venom.baseStats = venom.maxValue = 100f;
        var poison = Ability<PoisonAttack>(go, "Poison");
        poison.trigger = trigger;
        poison.buttonSprite = Build.Sprite("Poison");

        Ability<BreakAbility>(go, "Break");
        Ability<SplashBloodAbility>(go, "Blood");

        var grab = Ability<GrabAbility>(go, "Grab");
        grab.triggerCollider = trigger;
        grab.mouth = trigger.transform;
        grab.releaseRaycastMask = 1 << LayerMask.NameToLayer("Ground");
        grab.grabSprite = grab.buttonSprite = Build.Sprite("Grab");
        grab.releaseSprite = Build.Sprite("Release");
        grab.FoodBag = Prefab("FoodBag", p => Food(p, 20f, 40f));
        grab.abilitiesToDeactivate = new List<Ability> { go.GetComponentInChildren<AttackAbility>(true) };

        Ability<PredatorAbility>(go, "Predator").triggerCollider = trigger;

        Ability<ChangeMoveTypeAbility>(go, "MoveType");
        // ChangeMoveTypeAbility follows its target's way of moving (the player has none).
        Ability<PathFindAbility>(go, "PathFind");
        var fly = Ability<FlyAbility>(go, "Fly");
        fly.moveSpeed = 6f;
        fly.rotateSpeed = 120f;
        fly.trigger = trigger;
        var swim = Ability<SwimAbility>(go, "Swim");
        swim.moveSpeed = 2f;
        swim.rotateSpeed = 90f;
        swim.trigger = trigger;
        var wall = Ability<WallMoveAbility>(go, "WallMove");
        wall.moveSpeed = 2f;
        wall.rotateSpeed = 90f;
        wall.raycastMask = 1 << LayerMask.NameToLayer("Ground");
        var surf = Ability<WaterSurfAbility>(go, "WaterSurf");
        surf.layerMask = 1 << LayerMask.NameToLayer("Water");
        swim.abilitiesToDeactivate = new List<Ability> { surf };

        PlayerFamilyAbilities(go, trigger);
    }

    /// <summary>
    /// After the HUD: the buttons the scripts take as objects (fly, land, dive, fall off, and two to crawl
    /// on walls and walk again), and the grab button's image.
    /// </summary>
    static void WirePlayerHud(Player player)
    {
        var moveType = player.GetComponentInChildren<ChangeMoveTypeAbility>(true);
        var move = player.GetComponentInChildren<MoveAbility>(true);
        var fly = player.GetComponentInChildren<FlyAbility>(true);
        var swim = player.GetComponentInChildren<SwimAbility>(true);
        var wall = player.GetComponentInChildren<WallMoveAbility>(true);
        var grab = player.GetComponentInChildren<GrabAbility>(true);
        var controls = grab.button.transform.parent;

        fly.flyButton = Build.Button("ButtonFly", controls, () => moveType.ChangeMoveType(fly)).gameObject;
        fly.landButton = Build.Button("ButtonLand", controls, () => moveType.ChangeMoveType(move)).gameObject;
        swim.diveButton = Build.Button("ButtonDive", controls, () => moveType.ChangeMoveType(swim)).gameObject;
        swim.diveButton.SetActive(false);
        Build.Button("ButtonCrawl", controls, () => moveType.ChangeMoveType(wall));
        Build.Button("ButtonWalk", controls, () => moveType.ChangeMoveType(move));
        wall.buttonFall = Build.Button("ButtonFallOff", controls, wall.FallOff).gameObject;
        wall.buttonFall.SetActive(false);
        grab.buttonImage = grab.button.GetComponent<Image>();
        WireFamilyHud(player);
    }

    // ---- show ----

    /// <summary>
    /// `show` lines: the player's move type, what it carries, its pack and family; each live bot (name, side,
    /// health, position, what it is doing, its age, its map mark); the props (crate, blood splashes, eggs).
    /// </summary>
    public static string BotsText()
    {
        var lines = new List<string>();
        var player = Player.Instance;
        var moveType = player != null && player.gameObject.activeInHierarchy ? player.GetAbility<ChangeMoveTypeAbility>() : null;
        if (moveType != null && moveType.initialized)
        {
            var allies = player.GetAbility<GetAllysAbility>();
            var parent = player.GetAbility<ParentAbility>();
            var grab = player.GetAbility<GrabAbility>();
            lines.Add("move: " + (moveType.currentMove != null ? moveType.currentMove.name : "-")
                + "  mouth: " + (grab.foodInMouth != null ? grab.foodInMouth.name.Replace("(Clone)", "") : "-")
                + (allies != null && allies.allies != null ? "  allies: " + allies.allies.Count : "")
                + (parent != null && parent.childs != null ? "  children: " + parent.childs.Count + "  grown: " + parent.grownChilds.Count : ""));
        }
        var bots = Engine.Live<Bot>().Select(BotText).ToList();
        if (bots.Count > 0) lines.Add("bots: " + string.Join("; ", bots));
        var props = new List<string>();
        foreach (var b in Engine.Live<Breakeable>()) props.Add(b.name + (b.health > 0f ? " " + Num(b.health) + "hp" : " broken"));
        int blood = Engine.Live<Transform>().Count(t => t.name == "BloodParticles(Clone)");
        if (blood > 0) props.Add("blood " + blood);
        int eggs = Engine.Live<Transform>().Count(t => t.name == "Egg(Clone)");
        if (eggs > 0) props.Add("eggs " + eggs);
        if (props.Count > 0) lines.Add("props: " + string.Join(", ", props));
        return lines.Count == 0 ? "" : "\n" + string.Join("\n", lines);
    }

    static string BotText(Bot bot)
    {
        var s = bot.name.Replace("(Clone)", "") + " " + bot.side;
        var health = bot.GetAbility<Health>();
        if (health != null && health.initialized) s += " " + Num(health.Value) + "/" + Num(health.maxValue);
        var p = bot.transform.position;
        s += " (" + Num(p.x) + ", " + Num(p.y) + ", " + Num(p.z) + ")";
        var aggressive = bot.GetAbility<AgressiveAbility>();
        var ally = bot.GetAbility<AllyAbility>();
        var child = bot.GetAbility<ChildAbility>();
        if (health != null && health.initialized && health.Value <= 0f) s += " dead";
        else if (aggressive != null && aggressive.active && aggressive.activated) s += " angry";
        if (ally != null && ally.isAlly) s += " ally";
        if (child != null && child.active) s += " child";
        var age = bot.GetAbility<AgeAbility>();
        if (age != null && age.currentAge != null) s += " " + age.currentAge.name;
        if (bot.mapMark != null && bot.mapMark.activeInHierarchy) s += " mark";
        return s;
    }

    static string Num(float value)
    {
        return System.Math.Round(value, 1).ToString(CultureInfo.InvariantCulture);
    }
}
