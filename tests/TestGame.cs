// Starts the game as the start program does, on a fresh engine and an empty data folder.
using System;
using System.IO;
using UnityEngine;

public static class TestGame
{
    /// <summary>A new start: no objects, no prefs, scene 0 loaded and run until the menu is up.</summary>
    public static Runner Start()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        Engine.Reset();
        var runner = new Runner();
        runner.Start();
        return runner;
    }

    /// <summary>A new start straight into the game scene, tutorial seen, with the prefs given (key, value, ...).</summary>
    public static Runner InGame(params object[] prefs)
    {
        var runner = Start();
        PlayerPrefs.SetInt("tutorialShown", 1);
        for (int i = 0; i < prefs.Length; i += 2) PlayerPrefs.SetInt((string)prefs[i], (int)prefs[i + 1]);
        UnityEngine.SceneManagement.SceneManager.LoadScene("game");
        Engine.Run(0.2f);
        return runner;
    }
}
