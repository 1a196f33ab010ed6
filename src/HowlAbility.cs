/*
 * Triggers the howl animation on every animator, sets the move ability's delay to 3, adds infinity
 * to endurance and shrinks the button cooldown as the level rises.
 */
using UnityEngine;

[UsesAnimation("howl", "")]
[Prefix("Вой", "Howl")]
[RequiredAbility(typeof(Endurance))]
public class HowlAbility : ActiveAbility
{
    private Endurance endurance;
    private MoveAbility move;
    
    public override void AbilityStart()
    {
        base.AbilityStart();
        endurance = GetAbility<Endurance>();
        move = GetAbility<MoveAbility>();
        AddActivator(this);
    }

    public override void Act()
    {
        base.Act();
        // The numerator is integer arithmetic: level 0 gives 1, and level 4 gives 40/60, about
        // 0.67.
        buttonCoolDown.CD_multiplier = (60 - 5 * level) / 60f;
        move.delay = 3f;
        animal.animators.ForEach((animator) =>
        {
            animator.SetTrigger("howl");
        });
        endurance.Value += Mathf.Infinity;
    }
}
