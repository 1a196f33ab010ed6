/*
 * Makes an animal either stand or walk to a point supplied by BotManager on each timed Act, and
 * head for such a point when hurt. AgressiveAbility suspends it through a deactivator while
 * chasing.
 */
using System;
using UnityEngine;

[Prefix("Мирный", "Peaceful. Если нет агрессивной абилки, то пытается убежать", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(
    typeof(PathFindAbility)
)]
[TargetRefresh(
    refreshTime = 2f,
    refreshType = RefreshMask.Timer,
    refreshMin = 0.2f,
    refreshMax = 5f)]
public class PeacefulAbility : PassiveAbility
{
    public float standPossibility = 0.5f;

    private PathFindAbility pathFinder;
    private Health health;

    private bool scared;

    public override void AbilityStart()
    {
        pathFinder = GetAbility<PathFindAbility>();
        health = GetAbility<Health>();
        base.AbilityStart();
    }

    public override void Act()
    {
        base.Act();
        // Standing happens only at full health when the roll exceeds standPossibility; with 0.5
        // that is about half the time, and any missing health always picks a point.
        if (UnityEngine.Random.value > standPossibility && health.Value == health.maxValue)
        {
            pathFinder.SetTarget(this, animal.animalTransform);
        }
        else
        {
            pathFinder.SetTarget(this, BotManager.Instance.GetTargetPoint(animal as Bot));
        }
    }

    void Update()
    {
        // Checked every frame: a hurt animal picks a new point when it is not yet scared or has
        // reached its target, so it keeps moving while below max health.
        if (!scared || pathFinder.TargetReached)
        {
            if (health.Value < health.maxValue)
            {
                scared = true;
                pathFinder.SetTarget(this, BotManager.Instance.GetTargetPoint(animal as Bot));
            }
        }
    }
}
