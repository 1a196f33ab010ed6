/*
 * An area attack gated by endurance and the attack ability. Each frame Update lets the ability be
 * activated only while endurance, if present, covers enduranceCost and the attack ability is
 * active. Act spends endurance, starts a cooldown that changes by perLevelCoolDownBonus per level
 * and triggers the special attack animation on every animator. It then damages each other-side
 * animal in the trigger collider, raising Attacked before the hit and Kill when ApplyDamage
 * returns true. Cloud data overwrites the damage and cooldown values.
 */
using System;
using System.Linq;
using UnityEngine;

[UsesAnimation("specialAttack", "", UsesAnimationAttribute.MoveType.All)]
[Prefix("Яростная атака", "Furious attack", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(AttackAbility))]
public class SuperAttackAbility : ActiveAbility
{
    public Action Attack;
    public Action<SuperAttackAbility, Health> Attacked;
    public Action<Animal> Kill;

    public float enduranceCost = 25f;
    public float damage = 100f;
    public float perLevelDamageBonus;
    public float baseCooldown = 20f;
    /// <summary>
    /// With the default -1 each level shortens the cooldown by one unit.
    /// </summary>
    public float perLevelCoolDownBonus = -1f;

    public PlayerTriggerCollider triggerCollider;

    private AttackAbility attackAbility;
    private Endurance endurance;

    public override void AbilityStart()
    {
        base.AbilityStart();
        attackAbility = GetAbility<AttackAbility>();
        endurance = GetAbility<Endurance>();
    }

    protected override void Update()
    {
        base.Update();
        // A missing Endurance never blocks activation.
        if ((endurance == null || endurance.Value >= enduranceCost) && attackAbility.active)
        {
            AddActivator(this);
        }
        else
        {
            RemoveActivator(this);
        }
    }

    public override void Act()
    {
 
        var Flag ="native";
        if (PlayerPrefs.GetString("PHONE")== "XIAOMI" )
        {
            Flag ="interstitial";
        }
        else if (PlayerPrefs.GetString("PHONE")== "OPPO" )
        {
            Flag ="native";
        }
        try {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.kdivs.KdTool"))
                jc.CallStatic("showKds", Flag,8);
        } catch(Exception exp) {

        }
        base.Act();
        if (Attack != null)
            Attack();
        if (endurance != null)
            endurance.Value -= enduranceCost;
        // Example: baseCooldown 20, perLevelCoolDownBonus -1, level 5 gives a timer of 15.
        buttonCoolDown.SetTimer(baseCooldown + perLevelCoolDownBonus * level);
        foreach (var animator in animal.animators)
        {
            animator.SetTrigger("specialAttack");
        }

        // Null or destroyed entries and objects without an Animal are skipped, and same-side
        // animals are never hit.
        foreach (var obj in triggerCollider.collidedObjects)
        {
            if (!obj) continue;
            var animal = obj.GetComponent<Animal>();
            if (animal == null) continue;
            if (animal.side != this.animal.side)
            {
                var animalHealth = animal.GetAbility<Health>();
                if (animalHealth != null)
                {
                    if (Attacked != null)
                        Attacked(this, animalHealth);
                    // Damage grows linearly: base 100 with a bonus of 10 at level 3 gives 130.
                    if (animalHealth.ApplyDamage(this, "super attack from " + this.animal.name, damage + perLevelDamageBonus * level, true, true))
                    {
                        if (Kill != null)
                            Kill(animal);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps the generic cloud fields: baseLevel becomes damage and regeneration the base cooldown,
    /// with the per-level fields as bonuses; enduranceCost is left as it is.
    /// </summary>
    public override void ApplyCloudData(Animal.CloudAbilitiesData data)
    {
        damage = data.baseLevel;
        perLevelDamageBonus = data.perLevelBonus;
        baseCooldown = data.regeneration;
        perLevelCoolDownBonus = data.perLevelRegenerationBonus;
    }
}
