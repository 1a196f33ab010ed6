// Scene 2, game: the player and camera (GameScenePlayer.cs), the HUD and panels (GameSceneHud.cs),
// the world that WorldInit and GamePrefabs spawn (GameSceneWorld.cs), the missions (GameSceneMissions.cs),
// the HUD layouts and the map (GameSceneMap.cs).
// Creation order is wake order: the cheat panel first (to hear the scene's logs), then the player, so its
// abilities find their HUD wired.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>How many levels the menu offers; mission i is level i (0: free play).</summary>
    public const int LevelCount = 6;

    static void BuildGame()
    {
        BuildCheats();
        var player = BuildGamePlayer();
        BuildInterfaceChanger();
        BuildMissions();
        BuildHud(player);
        BuildWorld();
        BuildBots(player);
        BuildExtras(player);
    }
}
