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
}
