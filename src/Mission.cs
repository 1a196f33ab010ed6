using System.Collections.Generic;
using GameCore;
using BralaRel;
using UnityEngine;

public class Mission : MonoBehaviour
{
    private static Mission instance;

    /// <summary>
    /// The static accessor reads the manager's current mission; it does not use the private
    /// instance field.
    /// </summary>
    public static Mission Instance => MissionManager.Instance.currentMission;

    public bool generate;
    [System.NonSerialized]
    private bool initialized;

    public bool launchNext;
    public bool canWin;

    public TaskType[] availableTasksToGenerate;

    public List<Task> tasks;

    public int currentTask;

    public int winReward;

    /// <summary>
    /// Progress is reported only when a manager exists and mission mode is on. It returns true only
    /// when the report finished the current task.
    /// </summary>
    public static bool Progress(TaskType progressType, int count)
    {
        return MissionManager.Instance != null && MissionManager.Instance.missionMode && Instance.TaskProgress(progressType, count);
    }

    /// <summary>
    /// Generation runs at most once per object, guarded by a flag that is not serialized.
    /// </summary>
    public void Initialize()
    {
        if (!initialized)
        {
            if (generate)
            {
                Generate();
            }

            initialized = true;
        }
    }

    public void Activate()
    {
        // The task index and its progress come back from PlayerPrefs keys built from the mission
        // name, and both default to 0 on first run.
        currentTask = PlayerPrefs.GetInt("Mission_" + name + "_currentTask");
        int progress = PlayerPrefs.GetInt("Mission_" + name + "_taskProgress");
        tasks[currentTask].progress = progress;
        tasks[currentTask].Activate();
    }

    public void Restart()
    {
        PlayerPrefs.SetInt("Mission_" + name + "_taskProgress", 0);
    }

    public Dictionary<string, string> lanTask = new Dictionary<string, string>();

    private void Generate()
    {
        int level = PlayerPrefs.GetInt("difficulty",1);
        TaskType lastTask = TaskType.None;
        TaskType task = TaskType.None;

        // Randomize the tasks
        while (task == TaskType.None || task == lastTask)
        {
            // The loop draws until it gets a type other than None.
            task = availableTasksToGenerate.RandomItem();
        }

        // How many times task must be completed: 1x, 2x, 3x...
        // We should check if given task was generated before. 
        int countTasksToComplete = 1;

        if (tasks.Count > 0)
        {
            for (var i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].type == task)
                {
                    // If the type already appears in the list, the neededProgress of the last
                    // matching task becomes the count for the new one.
                    countTasksToComplete = tasks[i].neededProgress; // 1, 2, 3...
                }
            }
        }

        // The complexity comes from a per-type difficulty key, starting at 1, which TaskProgress
        // raises after each generated task is completed.
        var taskComplexityPerTask = PlayerPrefs.GetInt("difficulty"+task, 1);
        
        tasks.Add(new Task(task, taskComplexityPerTask, countTasksToComplete));
    }

    public void NextTask()
    {
        tasks[currentTask].progress = 0;
        currentTask++;

        // Running past the last task either wins with the reward, moves to the next mission after
        // resetting saved progress, or generates one more task.
        if (currentTask >= tasks.Count)
        {
            if (canWin)
            {
                GameManager.Instance.levelReward.text = winReward.ToString();
                GameManager.Instance.AddMoney(winReward);
                GameManager.Instance.Win();
            }
            else if (launchNext)
            {
                PlayerPrefs.SetInt("Mission_" + name + "_currentTask", 0);
                PlayerPrefs.SetInt("Mission_" + name + "_taskProgress", 0);
                MissionManager.Instance.NextMission();
            }
            else
            {
                Generate();
            }
        }
        else
        {
            PlayerPrefs.SetInt("Mission_" + name + "_currentTask", currentTask);
        }

        // After Generate appends a task, currentTask already points at it. With 3 tasks and index
        // 2, the index becomes 3, the list grows to 4, and task 3 is activated.
        if (currentTask >= 0 && currentTask < tasks.Count)
        {
            tasks[currentTask].Activate();
        }
    }

    private bool TaskProgress(TaskType progressType, int count)
    {
        if (currentTask < tasks.Count)
        {
            bool completed = tasks[currentTask].SetProgress(progressType, count);
            // Saved progress is reset to 0 on completion, so a reload starts the next task fresh.
            PlayerPrefs.SetInt("Mission_" + name + "_taskProgress", completed ? 0 : tasks[currentTask].progress);
            if (completed)
            {
                if (generate)
                {
                    // Finished task. Increase difficulty level to fit player requirements
                    int currentCompletedLvl = PlayerPrefs.GetInt("difficulty"+progressType, 1);
                    // For generated missions, each completion raises that type's difficulty by
                    // one, from 1 to 2 on the first completion.
                    currentCompletedLvl += 1;

                    PlayerPrefs.SetInt("difficulty" + progressType, currentCompletedLvl);
                }
                NextTask();
            }
            return completed;
        }
        
        return false;
    }

    public void Awake()
    {
        // A table from English task names to Chinese text. Only tasks whose name matches a key
        // exactly are renamed, in place, after their original name is logged.
        lanTask.Add("Eat 3 times", "吃 3 次");
        lanTask.Add("Defeat 3 not aggressive animals", "击败 3 个不具攻击性的动物");
        lanTask.Add("Grow to teenager", "成长为青年");
        lanTask.Add("Defeat 2 agressive animals", "击败 2 只侵略性动物");
        lanTask.Add("Find female", "寻找雌性");
        lanTask.Add("Get female to home", "把雌性带回家");
        lanTask.Add("Make a child", "生个孩子");
        lanTask.Add("Feed a child 3 times", "喂孩子三次");
        lanTask.Add("Get your child to a group", "让你的孩子加入一个小组");
        lanTask.Add("Defeat Boss", "击败敌人");
        lanTask.Add("Grow to old-aged", "变老");
        lanTask.Add("Eat 6 times", "吃 6 次");
        lanTask.Add("Defeat 3 peaceful animals", "击败 3 个中立动物");
        lanTask.Add("Find ally", "找到盟友");
        lanTask.Add("Became a baby", "变成宝宝");
        lanTask.Add("Grow to adult", "长大成人");
        
        for (var i = 0; i < tasks.Count; i++)
        {
            Debug.Log("====>Task" + i + ": " + tasks[i].name);
            if (lanTask.ContainsKey(tasks[i].name))
            {
                tasks[i].name = lanTask[tasks[i].name];
            }
        }
    }
}
