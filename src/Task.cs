/*
 * Task with a type, a target count and running progress, built by one of two constructors. The
 * two-argument form picks a random target below difficulty. The three-argument form uses
 * difficulty, capped at 5, times baseProgress. Activate raises the target to at least 1, shows
 * progress through SetProgress and fires onStart. SetProgress adds counts of the matching type,
 * updates UIController, and on reaching the target grants the completeTask reward and fires
 * onComplete.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class Task
{
    public string name;
    public TaskType type;
    public int difficulty;
    public int neededProgress;
    public int progress;
    [SerializeField]
    public UnityEvent onStart;
    [SerializeField]
    public UnityEvent onComplete;

    public Task(TaskType _type, int _difficulty)
    {
        neededProgress = 1;

        difficulty = _difficulty;
        type = _type;
        switch (type)
        {
            case TaskType.Eat:
                // Integer Random.Range leaves out the maximum, so difficulty 4 gives a target from
                // 1 to 3, and difficulty 1 gives 1.
                neededProgress = UnityEngine.Random.Range(1, difficulty);
                name = "吃 " + neededProgress + " 次";
                break;
            case TaskType.KillPeacefulAnimal:
                neededProgress = UnityEngine.Random.Range(1, difficulty);
                name = "击败 " + neededProgress + " 中立动物";
                break;
            case TaskType.KillPredator:
                neededProgress = UnityEngine.Random.Range(1, difficulty);
                name = "击败 " + neededProgress + " 食肉动物";
                break;
            case TaskType.KillBoss:
                name = "击败 敌人";
                neededProgress = 1;
                break;
        }

    }
    public Task(TaskType _type, int _difficulty, int baseProgress)
    {
        neededProgress = 1;

        difficulty = _difficulty >= 5 ? 5 : _difficulty;
        type = _type;
        // For example, difficulty 7 with baseProgress 3 is capped to 5, which gives a target of
        // 15.
        neededProgress = difficulty * baseProgress;
        switch (type)
        {
            case TaskType.Eat:
                name = "吃 " + neededProgress + " 次";
                break;
            case TaskType.KillPeacefulAnimal:
                name = "击败 " + neededProgress + " 中立动物";
                break;
            case TaskType.KillPredator:
                name = "击败 " + neededProgress + " 食肉动物";
                break;
            case TaskType.KillBoss:
                name = "击败 " + neededProgress + " 敌人";
                break;
        }

    }

    public void ResetProgress()
    {
        progress = 0;
    }

    public bool SetProgress(TaskType progressType, int count)
    {
        if (type == progressType)
        {
            progress += count;
        }
        UIController.Instance.SetProgress(name, progress.ToString() + "/" + neededProgress.ToString());
        // Completion is checked on every call, even when the type does not match, so a finished
        // task returns true and grants the reward again on each call.
        if (progress >= neededProgress)
        {
            GameRewardsController.Instance.GetReward("completeTask");
            if (onComplete != null)
                onComplete.Invoke();
            return true;
        }

        return false;
    }

    public Task Activate()
    {
        if (neededProgress < 1)
        {
            neededProgress = 1;
        }
        SetProgress(TaskType.None, 0);
        if (onStart != null)
            onStart.Invoke();
        return this;
    }
}
