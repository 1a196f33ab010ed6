/*
 * Breaks Breakeable objects in two ways: when the attack ability fires its Attack event, every
 * object inside the attack trigger is hit with the attack's damage, and while the long jump is
 * active any Breakeable the animal runs into is hit for a damage of 1. Adding itself to
 * collisionCheckers at start is what routes the animal's collision callbacks here.
 */
using UnityEngine;
using UnityEngine.Events;

[Prefix("Разрушение", "Smash. Вроде как только для AngryAnimals, но не обязательно")]
public class BreakAbility : Ability
{
    private AttackAbility attackAbility;
    private LongJumpAbility longJump;

    /// <summary>
    /// When false, OnActivate and OnDeactivate leave the Attack event alone, so only long-jump
    /// impacts break things.
    /// </summary>
    public bool breakOnAttack = true;

    public override void AbilityStart()
    {
        animal.collisionCheckers.Add(this);
        attackAbility = GetAbility<AttackAbility>();
        longJump = GetAbility<LongJumpAbility>();
        base.AbilityStart();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        if (breakOnAttack && attackAbility != null)
        {
            // Reactivation runs this twice (from OnEnable and from ChangeState): off first, so one
            // handler stays.
            attackAbility.Attack -= OnAttack;
            attackAbility.Attack += OnAttack;
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        if (breakOnAttack && attackAbility != null && attackAbility.Attack != null)
        {
            attackAbility.Attack -= OnAttack;
        }
    }
    /// <summary>
    /// Force points along the animal's forward and scales with damage: damage 30 facing (0,0,1)
    /// gives a force of (0,0,30) and takes 30 health.
    /// </summary>
    private void OnAttack()
    {
        var collidedObjects = attackAbility.trigger.collidedObjects;
        foreach (var o in collidedObjects)
        {
            // Null entries are skipped; in Unity this also covers objects that were destroyed
            // while still in the list.
            if (o == null)
            {
                continue;
            }
            var breakeable = o.GetComponent<Breakeable>();
            if(breakeable != null)
            {
                breakeable.Break(animal.animalTransform.forward * attackAbility.damage, attackAbility.damage);
            }
        }
    }

    /// <summary>
    /// Uses the collision's relative velocity as the force, with a fixed damage of 1.
    /// </summary>
    public override void AnimalOnCollisionEnter(Collision col)
    {
        if (longJump && longJump.active)
        {
            var breakeable = col.gameObject.GetComponent<Breakeable>();
            if (breakeable != null)
            {
                breakeable.Break(col.relativeVelocity, 1f);
            }
        }
    }

    /// <summary>
    /// Same rule as the collision handler, but the hit's move direction is the force.
    /// </summary>
    public override void AnimalOnControllerColliderHit(ControllerColliderHit hit)
    {
        if (longJump && longJump.active)
        {
            var breakeable = hit.gameObject.GetComponent<Breakeable>();
            if (breakeable != null)
            {
                breakeable.Break(hit.moveDirection, 1f);
            }
        }
    }
}
