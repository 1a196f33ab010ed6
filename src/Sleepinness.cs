/*
 * A stat that makes the animal tired when low. At or below 0.5, a flying animal is slowed once by
 * moveSlowDown; in every other case SleepAbility's forced sleep is started. When the value rises
 * again while the animal is flying, the saved flight speed is put back. SetFlightSpeed keeps that
 * saved speed current whenever the fly ability's level changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Prefix("Бодрость", null, PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(SleepAbility))]
public class Sleepinness : StatAbility
{
    [Range(0.05f, 1f)]
    public float moveSlowDown = 0.35f;
    private SleepAbility sleepAbility;
    private FlyAbility flyAbility;

    private bool isSlower = false;
    private float flightSpeed = 1f;

    public override void AbilityStart()
    {
        base.AbilityStart();

        sleepAbility = GetAbility<SleepAbility>();
        flyAbility = GetAbility<FlyAbility>();

        if (flyAbility != null)
        {
            flyAbility.flyUpdateLevelEvent += SetFlightSpeed;

            SetFlightSpeed();
        }
    }

    public override void Act()
    {
        base.Act();
        if (Value <= 0.5f)
        {
            if (flyAbility != null && flyAbility.active)
            {
                if (!isSlower)
                {
                    // isSlower keeps the slowdown from stacking on each refresh. Example: a speed
                    // of 10 times 0.35 becomes 3.5.
                    flyAbility.moveSpeed *= moveSlowDown;
                    isSlower = true;
                }
            }
            else
            {
                sleepAbility.ForcedSleep();
            }
        }
        else if (isSlower && flyAbility != null && flyAbility.active)
        {
            flyAbility.moveSpeed = flightSpeed;
            isSlower = false;
        }
    }

    public void Regen(float regen)
    {
        Value += regen;
    }

    private void SetFlightSpeed()
    {
        this.flightSpeed = flyAbility.moveSpeed;
    }
}
