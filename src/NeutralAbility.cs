/*
 * Makes an animal start peaceful with its aggressive ability held off, and swaps the two on
 * damage: the Damaged handler deactivates the peaceful ability, releases the aggressive one and
 * then deactivates this ability.
 */
using BralaRel;
using UnityEngine;

[RequiredAbility(typeof(PeacefulAbility), typeof(AgressiveAbility))]
[Prefix("Пасиивный бот", "Neutral/passive. Переключает между мирным и агрессивным при получении урона")]
public class NeutralAbility : Ability
{
    private Health health;
    private PeacefulAbility peacefulAbility;
    private AgressiveAbility agressiveAbility;
    public override void AbilityStart()
    {
        base.AbilityStart();
        health = GetAbility<Health>();
        peacefulAbility = GetAbility<PeacefulAbility>();
        agressiveAbility = GetAbility<AgressiveAbility>();
        if (agressiveAbility)
        {
            agressiveAbility.AddDeactivator(this);
        }
        // Subscribed once at start and not removed here, so Rage runs on every damage event.
        health.Damaged += Rage;
    }
    public void Rage(Object source, Health health, string message)
    {
        if (peacefulAbility)
        {
            peacefulAbility.AddDeactivator(this);
        }
        if (agressiveAbility)
        {
            agressiveAbility.RemoveDeactivator(this);
        }
        AddDeactivator(this);
    }
}
