/*
 * Tracks thirst: on each Act, while Value is exactly 0, it damages Health by damageSpeed times
 * refreshTime, so 0.3 × 0.3 gives 0.09 per tick.
 */
using UnityEngine;
using HeathenEngineering.Tools;
using UnityEngine.UI;

[RequiredAbility(typeof(DrinkAbility), typeof(Health))]
[TargetRefresh(refreshType = RefreshMask.UpdateOrTimer, preferredRefresh = PassiveAbility.RefreshType.TimedDelay, refreshMin = 0, refreshMax = 3, refreshTime = 0.3f)]
[Prefix("Жажда",  null, PrefixAttribute.PrefixType.Show)]
public class WaterStat : StatAbility
{
    public float damageSpeed = 0.3f;

    Health health;

    public override void AbilityStart()
    {
        base.AbilityStart();
        health = GetAbility<Health>();
    }

    public override void Act()
    {
        base.Act();
        // DrinkAbility adds 20 to Value per drink, which lifts it off 0 and stops this damage.
        if (Value == 0)
        {
            health.ApplyDamage(this, "thirst", damageSpeed * refreshTime);
        }
    }
}
