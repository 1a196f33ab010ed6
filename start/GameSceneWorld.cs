// Scene 2, game: WorldInit (the terrain and lake, one of the home spots) and GamePrefabs (the shared
// prefabs asset, and food spawned on its points and refilled when eaten). Prefabs are assets made once.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    static void BuildWorld()
    {
        var world = Build.Node("WorldInit").AddComponent<WorldInit>();
        world.prefabs = new[] { Prefab("Terrain", Terrain) };
        world.dontDestroyOnLoadPrefabs = new GameObject[0];
        world.randomSpawn = new[] { Prefab("HomeNorth", p => Home(p, new Vector3(0f, 0f, 20f))), Prefab("HomeEast", p => Home(p, new Vector3(20f, 0f, 0f))) };

        var spawner = Build.Node("GamePrefabs");
        var gamePrefabs = spawner.AddComponent<GamePrefabs>();
        SetField(gamePrefabs, "prefabs", GamePrefabsAsset());
        var points = Build.Node("FoodPoints", spawner.transform);
        for (int i = 0; i < 6; i++)
        {
            float angle = i * Mathf.PI / 3f;
            Build.Node("Point" + (i + 1), points.transform).transform.position = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * 8f;
        }
        gamePrefabs.items = new List<GamePrefabs.GameItem>
        {
            new GamePrefabs.GameItem
            {
                name = "Food", tag = "Food", pointsContainer = points.transform, spawnAll = false, spawnCount = 4, keepCount = true,
                items = new List<UnityEngine.Object> { Prefab("Meat", p => Food(p, 15f, 25f)), Prefab("Berries", p => Food(p, 5f, 15f)) }
            }
        };
        // The book's "Food" sheet sets the food prefabs' values (GameManager.Init, before GamePrefabs spawns).
        var cloud = Build.Node("CloudHelper").AddComponent<CloudHelper>();
        cloud.loadFoodParameters = true;
        cloud.foodPrefabs = new List<Food> { prefabs["Meat"].GetComponent<Food>(), prefabs["Berries"].GetComponent<Food>(), prefabs["FoodBag"].GetComponent<Food>() };
    }

    /// <summary>A prefab asset, made on first use and kept across scene loads (a new one after an engine reset).</summary>
    static GameObject Prefab(string name, Action<GameObject> make)
    {
        if (prefabs.TryGetValue(name, out var prefab) && prefab != null) return prefab;
        prefab = Engine.NewPrefab(name);
        make(prefab);
        return prefabs[name] = prefab;
    }

    /// <summary>The ground the player walks on and a lake to drink from.</summary>
    static void Terrain(GameObject terrain)
    {
        var ground = Build.Add<BoxCollider>("Ground", terrain.transform);
        ground.gameObject.layer = LayerMask.NameToLayer("Ground");
        ground.size = new Vector3(200f, 1f, 200f);
        ground.center = new Vector3(0f, -0.5f, 0f);
        var lake = Build.Add<BoxCollider>("Lake", terrain.transform);
        lake.gameObject.layer = LayerMask.NameToLayer("Water");
        lake.isTrigger = true;
        lake.transform.position = new Vector3(-12f, 0f, -12f);
        lake.size = new Vector3(8f, 0.4f, 8f);
    }

    static void Home(GameObject home, Vector3 position)
    {
        home.transform.position = position;
        home.AddComponent<Home>();
        var area = home.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.size = new Vector3(4f, 2f, 4f);
    }

    static void Food(GameObject food, float health, float satiety)
    {
        var f = food.AddComponent<Food>();
        f.size = 1f;
        f.healthRestore = health;
        f.satietyRestore = satiety;
        var box = food.AddComponent<BoxCollider>();
        box.size = new Vector3(0.5f, 0.25f, 0.5f);
        box.center = new Vector3(0f, 0.125f, 0f);
        food.AddComponent<MeshRenderer>().sharedMaterial = Build.Material(food.name);
    }

    /// <summary>The shared prefabs asset the abilities reach through GamePrefabs.Prefabs (bots come with their issue).</summary>
    static GamePrefabsSO GamePrefabsAsset()
    {
        var so = ScriptableObject.CreateInstance<GamePrefabsSO>();
        so.name = "GamePrefabs";
        BotAssets(so);
        so.mapMark = Prefab("MapMark", p => Build.Add<MeshRenderer>("Icon", p.transform).sharedMaterial = Build.Material("MapMark"));
        so.childGrowUpParticles = Prefab("GrowUpParticles", p => { });
        so.makeChildParticles = Prefab("MakeChildParticles", p => { });
        so.useBlood = true;
        so.bloodParticles = new[] { Prefab("BloodParticles", p => { }) };
        so.onDeathFallLayerMask = 1 << LayerMask.NameToLayer("Ground");
        return so;
    }
}
