/*
 * Melee attack that starts on Act and lands later: Act checks and spends endurance, fires the
 * attack animation trigger and sets the move ability's delay, then Update waits attackDelay
 * seconds before ActAttack damages opposing animals in the trigger's collided list. Attacked is
 * raised for each hit and Kill for each kill, and with singeAnimalPerAttack the loop stops after
 * the first kill. For player abilities, damage is read from perLevelDamage by level, and cloud
 * data rebuilds that table as base plus bonus times index.
 */
using System;
using UnityEngine;

[Prefix("Атака", "Attack")]
[UsesAnimation("", "attack")]
public class AttackAbility : ActiveAbility
{
	public System.Action<AttackAbility, Health> Attacked;
	public System.Action Attack; 
	public System.Action<Animal> Kill; 
    public float damage = 10;
    public float damageMultiplier = 1;
    public float attackDelay = 0.2f;
    public float animationDuration = 0.3f;
    public float[] perLevelDamage;
    public bool singeAnimalPerAttack = true;
    public float enduranceCost = 5;
    public PlayerTriggerCollider trigger;
    BaseMoveAbility moveAbility;
    Endurance endurance;
    /// <summary>
    /// -1 means no attack is pending; otherwise it holds the Time.time at which Act ran.
    /// </summary>
    float attackStartTimer = -1;
    [HideInInspector]
    public Coroutine showEnemiesHealthCoroutine;
    
    public override void AbilityAwake()
    {
        base.AbilityAwake();

		AddActivator(this);
    }
	
    public override void AbilityStart ()
    {
        base.AbilityStart();
        moveAbility = GetAbility<BaseMoveAbility>();
        endurance = GetAbility<Endurance>();
    }

    protected override void Update()
    {
        base.Update();
        // The hit fires once, on the first frame at or after start plus delay: Act at 10.0 with
        // delay 0.2 hits at 10.2 or later, and the reset to -1 stops it repeating.
        if(attackStartTimer >= 0 && attackStartTimer + attackDelay <= Time.time) 
        {
            ActAttack();
            attackStartTimer = -1;
        }
    }

    /// <summary>
    /// An animal without Endurance always passes; otherwise the stored value must reach the cost,
    /// e.g. 5 against a cost of 5 passes and 4.9 fails.
    /// </summary>
    bool CheckEndurance() {
        if (endurance != null) {
            if (endurance.Value >= enduranceCost)
                return true;
            return false;
        }
        return true;
    }

    
    public override void Act()
    {
        // Without enduranceCost left there is no attack.
        if (!CheckEndurance())
            return;
        base.Act();

        attackStartTimer = Time.time;

        animal.animators.ForEach((animator) =>
        {
            animator.SetTrigger("attack");
        });
        moveAbility.delay = animationDuration;
        if (endurance != null)
            endurance.Change(-enduranceCost);
    }

    void ActAttack()
    {
		if (Attack != null)
		{
			Attack();
		}
		
        // Entries can be destroyed objects still in the list, so each one is null-checked before
        // use.
        foreach (GameObject go in trigger.collidedObjects)
        {
            if (go != null)
            {
                Animal a = go.GetComponent<Animal>();
                // Same-side animals are skipped, so allies in the trigger are never hit.
                if (a != null && animal.side != a.side)
                {
                    Health h = a.GetAbility<Health>();
                    if (h != null)
                    {
                        // ApplyDamage returns true only for the hit that kills; a target already
                        // at zero returns false and is treated like a survivor.
                        bool killed = h.ApplyDamage(this, "attacked by "+ animal.name, damage * damageMultiplier, true);
						
						if (Attacked != null)
						{
							Attacked(this, h);
						}
						
                        if (!killed)
                            continue;
                        
						if (Kill != null)
						{
							Kill(a);
						}
                        
						// Only a kill ends the loop, so in single mode every surviving target
						// before the first kill is still damaged.
						if (singeAnimalPerAttack)
                            break;
                    }
                    else
                    {
                        Debug.Log("There is no Health on " + a.name +". Make sure everything is fine.", a);
                    }
                }
            }
        }
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();
        if (playerAbility) {
            // level indexes perLevelDamage directly, so the array needs an entry for every
            // reachable level.
            damage = perLevelDamage[level];
        }
    }

    public override void ApplyCloudData(Animal.CloudAbilitiesData data) {
        // The array keeps its inspector length; base 10 and bonus 2 give 10, 12, 14 and so on.
        // damage itself changes only on the next UpdateLevel.
        for (int i = 0; i < perLevelDamage.Length; ++i) {
            perLevelDamage[i] = data.baseLevel + data.perLevelBonus * i;
        }
    }
}
