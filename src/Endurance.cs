/*
 * Keeps a stamina-like stat that regenerates on each Act, more slowly or not at all while the
 * tracked move ability pushes along z. The tracked move follows MoveTypeChanged events, and Change
 * lets other code spend or add to it.
 */
using UnityEngine;

[Prefix("Выносливость", "Endurance", PrefixAttribute.PrefixType.Show)]
public class Endurance : StatAbility
{
    private BaseMoveAbility moveAbility;
    private AttackAbility attackAbility;

    public float regenRate = 10;
    public float slowdownSpeedValue = 5;

    public override void AbilityStart()
    {
        moveAbility = GetAbility<BaseMoveAbility>();
        ChangeMoveTypeAbility changeMoveAbility = GetAbility<ChangeMoveTypeAbility>();
        if (changeMoveAbility)
        {
            changeMoveAbility.MoveTypeChanged += ChangeMove;
        }
        attackAbility = GetAbility<AttackAbility>();
        base.AbilityStart();
    }

    private void ChangeMove(BaseMoveAbility newMoveAbility)
    {
        moveAbility = newMoveAbility;
    }

    public override void Act()
    {
        float rate = regenRate;

        // Example with regenRate 10 and refreshTime 2: standing still adds 20, an absolute z of
        // 0.3 adds Regeneration / 2 times 2, and anything above 0.5 adds nothing.
        float absZ = Mathf.Abs(moveAbility.moveDirection.z);
        if (absZ > 0)
        {
            if (absZ > 0.5f)
            {
                rate = 0;
            }
            else
            {
                rate = Regeneration / 2;
            }
        }

        Value += rate * refreshTime;
    }

    public void Change(float change)
    {
        Value += change;
    }
}
