/*
 * A passive ability that raises health by regenSpeed times refreshTime on each refresh, so the
 * rate stays per second whatever the refresh interval.
 */
using UnityEngine;

[Prefix("Регенерация", "Regeneration", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(Health))]
[TargetRefresh(refreshType = RefreshMask.UpdateOrTimer, refreshMin = 0.01f, refreshMax = 3f, refreshTime = 2f, preferredRefresh = PassiveAbility.RefreshType.TimedDelay)]
public class RegenerationAbility : PassiveAbility
{
    private Health health;
    private Satiety satiety;

    public float regenSpeed = 0.5f;
    public float[] perLevelRegenerationSpeed;

    public override void AbilityStart()
    {
        health = this.GetAbility<Health>();
        satiety = this.GetAbility<Satiety>();
        base.AbilityStart();
    }

    public override void Act()
    {
        base.Act();
        // No healing while satiety is at or below 0.1; an animal without satiety always heals.
        if (satiety == null || satiety.Value > 0.1f)
        {
            health.Value += regenSpeed * refreshTime;
        }
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();
        // The level indexes the array directly, so level 2 uses the third entry, and the array
        // needs an entry for every level.
        this.regenSpeed = this.perLevelRegenerationSpeed[this.level];
    }
}
