// Scene 2, game: the pack and the family. The ally prefabs (Female, a recruitable ally; Cub, a child that
// grows up), their ages, and the player's pack and family abilities with the buttons they take.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static readonly Dictionary<string, Age> ages = new Dictionary<string, Age>();

    /// <summary>
    /// An age asset: its scale, its material, and the ability types it switches off (a grown cub and the
    /// ghost are no longer children).
    /// </summary>
    static Age AgeAsset(string name, float scale, string material, params string[] deactivate)
    {
        if (ages.TryGetValue(name, out var age) && age != null) return age;
        age = ScriptableObject.CreateInstance<Age>();
        age.name = name;
        SetField(age, "scale", scale);
        SetField(age, "statsMultiplier", 1f);
        SetField(age, "abilitiesTypesToDeactivate", new List<string>(deactivate));
        if (material != null) SetField(age, "uniqueMaterial", Build.Material(material));
        return ages[name] = age;
    }

    /// <summary>A female of the player's side: it wanders its den until recruited, then follows and defends.</summary>
    static void Female(GameObject go)
    {
        BotBody(go, Animal.Side.Ally, 1.2f, 60f, 3.5f, false);
        Ability<PeacefulAbility>(go, "Peaceful");
        BotAttack(go, 5f);
        var ally = Ability<AllyAbility>(go, "Ally");
        ally.triggerCollider = go.transform.Find("Trigger").GetComponent<PlayerTriggerCollider>();
        ally.allyDefenseRadius = 10f;
        ally.allyDefenseMask = 1 << 0;
    }

    /// <summary>
    /// A cub: an ally with hunger, a child while its age says so, and its ages (cub, grown, and the ghost that
    /// SummonGhostAbility makes of it: the only ally with an AgeAbility).
    /// </summary>
    static void Cub(GameObject go)
    {
        Female(go);
        var satiety = Ability<Satiety>(go, "Satiety");
        satiety.baseStats = satiety.maxValue = 100f;
        satiety.baseRegeneration = -1f;
        Ability<ChildAbility>(go, "Child");
        // A cub can be carried (nothing in the game's code carries it yet): it is neither eaten nor grabbed.
        Ability<GrabbedAbility>(go, "Grabbed");
        var age = Ability<AgeAbility>(go, "Age");
        age.ages = new List<Age> { AgeAsset("CubAge", 0.5f, null), AgeAsset("GrownAge", 1f, null, "ChildAbility"), AgeAsset("GhostAge", 1f, "Ghost", "ChildAbility") };
        // Grown unless told otherwise (a newborn is set to CubAge, the ghost to GhostAge; a restored child is grown).
        age.selected = 1;
    }

    /// <summary>The player's pack (recruit, hatch allies, a ghost while a child) and family (children at home, feeding).</summary>
    static void PlayerFamilyAbilities(GameObject go, PlayerTriggerCollider trigger)
    {
        var allies = Ability<GetAllysAbility>(go, "GetAllies");
        allies.triggerCollider = trigger;
        allies.buttonSprite = Build.Sprite("GetAllies");

        Ability<SizeOfPackAbility>(go, "SizeOfPack");
        var bar = Ability<SpawnAllies>(go, "AlliesBar");
        bar.baseStats = bar.maxValue = 100f;
        bar.baseRegeneration = 5f;
        var spawn = Ability<SpawnAlliesAbility>(go, "SpawnAllies");
        spawn.buttonSprite = Build.Sprite("SpawnAllies");
        spawn.disableAbilityItself = false;
        spawn.allyPrefab = Prefab("Female", Female).GetComponent<Bot>();
        spawn.spawnerPrefab = Prefab("AlliesSpawner", p =>
        {
            p.AddComponent<AlliesSpawner>();
            var area = p.AddComponent<SphereCollider>();
            area.isTrigger = true;
            area.radius = 2f;
        }).GetComponent<AlliesSpawner>();
        var allyAttack = Ability<AllyAttackAbility>(go, "AllyAttack");
        allyAttack.baseAttack = 5f;
        allyAttack.perLevelBonus = 1f;
        var allyHealth = Ability<AllyHealthAbility>(go, "AllyHealth");
        allyHealth.baseHealth = 60f;
        allyHealth.perLevelBonus = 10f;

        // While the player is a child (the ages variant, Shop.cs), a ghost ally follows it.
        var ghost = Ability<SummonGhostAbility>(go, "SummonGhost");
        ghost.childPlayerAge = AgeAssets()[0];
        ghost.allyGhostAge = AgeAsset("GhostAge", 1f, "Ghost", "ChildAbility");

        var makeChild = Ability<MakeChildAbility>(go, "MakeChild");
        makeChild.triggerCollider = trigger;
        makeChild.targetAge = AgeAsset("CubAge", 0.5f, null);
        // Its birth runs as a coroutine while the ability holds itself off, so its object stays on.
        makeChild.disableAbilityItself = false;
        makeChild.useEggs = true;
        makeChild.eggGrowTimer = 10f;
        makeChild.eggSprite = Build.Sprite("Egg");
        makeChild.buttonSprite = Build.Sprite("MakeChild");
        Ability<ParentAbility>(go, "Parent").growUpAge = AgeAsset("GrownAge", 1f, null, "ChildAbility");
        var feed = Ability<FeedChildAbility>(go, "FeedChild");
        feed.trigger = trigger;
        feed.feedIcon = feed.buttonSprite = Build.Sprite("FeedChild");
    }

    /// <summary>The feed button gives the carried food to the children (FeedChildAbility.Fed).</summary>
    static void WireFamilyHud(Player player)
    {
        var feed = player.GetComponentInChildren<FeedChildAbility>(true);
        feed.button.onClick.RemoveAllListeners();
        feed.button.onClick.AddListener(feed.Fed);
    }
}
