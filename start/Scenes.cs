// The scenes, built in code from the game's classes as the scripts' fields ask: loading (0), menu (1), game (2).
using System.IO;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    public static void Register()
    {
        SceneManager.Register("loading", BuildLoading);
        SceneManager.Register("menu", BuildMenu);
        SceneManager.Register("game", BuildGame);
    }

    /// <summary>start/settings.json beside the program (the asset of the editor).</summary>
    static JsonElement SettingsFile()
    {
        string path = Path.Combine(System.AppContext.BaseDirectory, "start", "settings.json");
        using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
            return doc.RootElement.Clone();
    }

    /// <summary>The game settings, read from the settings file.</summary>
    public static GameManagerSettings LoadSettings()
    {
        var settings = ScriptableObject.CreateInstance<GameManagerSettings>();
        settings.name = "GameSettings";
        var root = SettingsFile();
        settings.isAngryAnimal = root.GetProperty("isAngryAnimal").GetBoolean();
        settings.cloudId = root.GetProperty("cloudId").GetString();
        settings.amazonStartMoney = root.GetProperty("amazonStartMoney").GetInt32();
        settings.licensesText = root.GetProperty("licensesText").GetString();
        settings.inMenuMusic = Build.Clip(root.GetProperty("inMenuMusic").GetString());
        settings.inGameMusic = Build.Clip(root.GetProperty("inGameMusic").GetString());
        LoadFlags(root);
        return settings;
    }

    /// <summary>Scene 0: the ads SDK loads, then LoadingManager writes the balance book and opens the menu.</summary>
    static void BuildLoading()
    {
        var ads = Build.Node("AdsLoader");
        ads.AddComponent<AdsLoader>();
        ads.AddComponent<AdSdk.UnsupportedSdkAdapter>();
        Build.Node("LoadingManager").AddComponent<LoadingManager>();
        var canvas = Build.Canvas("Canvas");
        Build.Text("LoadingText", Build.Panel("Loading", canvas.transform).transform, "Loading").gameObject.AddComponent<LoadingText>();
    }
}
