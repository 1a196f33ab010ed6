/*
 * Keeps the fatigue value for the current level, copied from perLevelStats whenever UpdateLevel
 * runs.
 */
using UnityEngine;

[Prefix("Усталось прыжка", "Работает только с затяжным прыжком")]
public class FatigueAbility : Ability
{
    public float[] perLevelStats;
    public float currentFatigue = 100;

    public override void UpdateLevel()
    {
        currentFatigue = perLevelStats[level];
    }
}
