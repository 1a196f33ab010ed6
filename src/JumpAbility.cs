/*
 * Launches the animal by overwriting its Rigidbody velocity with an up-plus-forward vector, at a
 * cost of 10 endurance per jump. For players, the level picks a multiplier for the whole vector.
 */
using UnityEngine;

[UsesAnimation("jump", "")]
[RequiredAbility(typeof(MoveAbility))]
[Prefix("Прыжок", "Лучше использовать LongJump (Затяжной прыжок), больше настроек")]
public class JumpAbility : ActiveAbility
{
    public float[] perLevelMultiplier;
    public float jumpHeight = 5;
    public float jumpLength = 3;
    public float jumpMultiplier = 1;

    private Rigidbody rb;
    private MoveAbility moveAbility;
    private Endurance endurance;

    public override void AbilityStart()
    {
        base.AbilityStart();

        endurance = GetAbility<Endurance>();
        moveAbility = GetAbility<MoveAbility>();
        rb = animal.GetComponent<Rigidbody>();
        AddActivator(this);
        UpdateLevel();
    }

    public override void Act()
    {
        base.Act();
        endurance.Value -= 10;
        
        animal.animators.ForEach((animator) =>
        {
            animator.SetTrigger("jump");
        });
        // The defaults give 5 up plus 3 along the facing; a multiplier of 1.2 makes that 6 and
        // 3.6. Any previous velocity is discarded.
        rb.velocity = ((Vector3.up * jumpHeight) + (animal.animalTransform.forward * jumpLength)) * jumpMultiplier;
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();
        // Bots, and players without a table, keep the inspector multiplier.
        if (playerAbility && perLevelMultiplier != null && perLevelMultiplier.Length > 0)
        {
            jumpMultiplier = perLevelMultiplier[level];
        }
    }
}
