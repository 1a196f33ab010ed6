// Scene 2, game: the missions (MissionManager with one Mission per level and its tasks), GameRewardsController
// that pays for kills, meals and children, RecordsCounter for the AngryAnimal records, and the resurrect button.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BralaRel;

public static partial class Scenes
{
    /// <summary>
    /// MissionManager with one Mission per level (it picks the one at `currentLevel`). Mission 0 makes up
    /// its tasks one after another (the endless mission); levels 1-5 win with their reward after their
    /// tasks; the last level chains on to mission 0. The rewards and records counters sit beside it.
    /// </summary>
    static void BuildMissions()
    {
        var manager = Build.Node("MissionManager");
        manager.AddComponent<MissionManager>();
        // In the ages variant each age plays the mission of its number: the child grows up first, then makes up
        // tasks; the teen grows to adult last.
        var free = Mission(manager, "Mission0", 0, Ages ? new[] { Task("Grow to teenager", TaskType.GrowUp, 1) } : null);
        free.generate = true;
        free.canWin = false;
        var growAdult = Ages ? new[] { Task("Grow to adult", TaskType.GrowUp, 1) } : new Task[0];
        Mission(manager, "Mission1", 100, new[] { Task("Eat 3 times", TaskType.Eat, 3), Task("Defeat 3 not aggressive animals", TaskType.KillPeacefulAnimal, 3) }.Concat(growAdult).ToArray());
        Mission(manager, "Mission2", 150, Task("Defeat 2 agressive animals", TaskType.KillPredator, 2), Task("Eat 6 times", TaskType.Eat, 6));
        Mission(manager, "Mission3", 200, Task("Find female", TaskType.FindFemale, 1), Task("Get female to home", TaskType.MoveFemaleToHome, 1), Task("Make a child", TaskType.MakeAChild, 1));
        Mission(manager, "Mission4", 250, Task("Feed a child 3 times", TaskType.GrowAChild, 3), Task("Get your child to a group", TaskType.GetChildToAGroup, 1));
        Mission(manager, "Mission5", 300, Task("Defeat 3 peaceful animals", TaskType.KillPeacefulAnimal, 3), Task("Defeat 2 agressive animals", TaskType.KillPredator, 2));
        var last = Mission(manager, "Mission6", 400, Task("Defeat Boss", TaskType.KillBoss, 1));
        last.canWin = false;
        last.launchNext = true;

        // Its rewards come from the balance book's GameRewards sheet; it needs the player at Start.
        Build.Add<GameRewardsController>("GameRewardsController");
        Build.Add<RecordsCounter>("RecordsCounter");
    }

    static Mission Mission(GameObject manager, string name, int reward, params Task[] tasks)
    {
        var mission = Build.Add<Mission>(name, manager.transform);
        mission.generate = tasks == null;
        mission.availableTasksToGenerate = new[] { TaskType.Eat, TaskType.KillPeacefulAnimal, TaskType.KillPredator };
        mission.tasks = new List<Task>(tasks ?? new Task[0]);
        mission.canWin = tasks != null;
        mission.winReward = reward;
        return mission;
    }

    static Task Task(string name, TaskType type, int needed)
    {
        return new Task(type, 1, needed) { name = name };
    }

    /// <summary>
    /// The Lose panel's resurrect button: it would show a rewarded ad (its reward, type 2, calls
    /// GameManager.GetReward → Resurrect); RessurrectButton hides it after one use or without ads.
    /// </summary>
    static void ResurrectButton(GameManager gm, Transform lose)
    {
        Build.Button("ButtonResurrect", lose, gm.PaidResurrect).gameObject.AddComponent<RessurrectButton>();
    }
}
