// Scene 2, game: the player and camera (GameScenePlayer.cs), the HUD and panels (GameSceneHud.cs),
// the world that WorldInit and GamePrefabs spawn (GameSceneWorld.cs), and the missions below.
// Creation order is wake order: the player wakes first, so its abilities find their HUD wired.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>How many levels the menu offers; mission i is level i (0: free play).</summary>
    public const int LevelCount = 6;

    static void BuildGame()
    {
        var player = BuildGamePlayer();
        BuildMissions();
        BuildHud(player);
        BuildWorld();
    }

    /// <summary>
    /// MissionManager with one Mission per level (it picks the one at `currentLevel`); mission 0 makes up
    /// its tasks (free play), the others win with their reward after their tasks.
    /// </summary>
    static void BuildMissions()
    {
        var manager = Build.Node("MissionManager");
        manager.AddComponent<MissionManager>();
        Mission(manager, "Mission0", 0, null);
        Mission(manager, "Mission1", 100, Task("Eat 3 times", TaskType.Eat, 3), Task("Defeat 3 not aggressive animals", TaskType.KillPeacefulAnimal, 3));
        Mission(manager, "Mission2", 150, Task("Defeat 2 agressive animals", TaskType.KillPredator, 2), Task("Eat 6 times", TaskType.Eat, 6));
        Mission(manager, "Mission3", 200, Task("Find female", TaskType.FindFemale, 1), Task("Get female to home", TaskType.MoveFemaleToHome, 1), Task("Make a child", TaskType.MakeAChild, 1));
        Mission(manager, "Mission4", 250, Task("Feed a child 3 times", TaskType.GrowAChild, 3), Task("Get your child to a group", TaskType.GetChildToAGroup, 1));
        Mission(manager, "Mission5", 300, Task("Defeat 3 peaceful animals", TaskType.KillPeacefulAnimal, 3), Task("Defeat 2 agressive animals", TaskType.KillPredator, 2));
        Mission(manager, "Mission6", 400, Task("Defeat Boss", TaskType.KillBoss, 1));
        Build.Serialized(manager);
    }

    static void Mission(GameObject manager, string name, int reward, params Task[] tasks)
    {
        var mission = Build.Add<Mission>(name, manager.transform);
        mission.generate = tasks == null;
        mission.availableTasksToGenerate = new[] { TaskType.Eat, TaskType.KillPeacefulAnimal, TaskType.KillPredator };
        mission.tasks = new List<Task>(tasks ?? new Task[0]);
        mission.canWin = tasks != null;
        mission.winReward = reward;
    }

    static Task Task(string name, TaskType type, int needed)
    {
        return new Task(type, 1, needed) { name = name };
    }
}
