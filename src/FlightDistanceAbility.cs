/*
 * Keeps the flight distance for the current level, copied from perLevelStats whenever UpdateLevel
 * runs.
 */
using UnityEngine;

[Prefix("Дистанция затяжного прыжка")]
public class FlightDistanceAbility : Ability
{
    public float[] perLevelStats;
    public float currentDistance = 0.25f;

    public override void UpdateLevel()
    {
        currentDistance = perLevelStats[level];
    }
}
