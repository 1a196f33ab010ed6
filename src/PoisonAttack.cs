/*
 * An active ability that spends venom to poison the enemies inside a trigger, then damages each
 * one over time for poisonDuration seconds. CheckItem and UncheckItem keep the list of enemy
 * healths in range as the trigger reports entries and exits. Act turns each of them into a
 * PoisonedHealth entry or restarts its timer. Update applies damage each frame and drops entries
 * that have expired or been destroyed. Venom changes toggle the ability's own activator, so its
 * availability follows the venom level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Prefix("Ядовитая атака", "Poison attack", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(Venom))]
[UsesAnimation("poisonAttack")]
public class PoisonAttack : ActiveAbility, IItemChecker
{
	/// <summary>
	/// startTime comes from Time.time when the entry is created, and Act restarts it on a repeat
	/// hit.
	/// </summary>
	public class PoisonedHealth
	{
		public Health health;
		public float startTime;
		
		public PoisonedHealth(Health health)
		{
			this.health = health;
			this.startTime = Time.time;
		}
	}
	
	public PlayerTriggerCollider trigger;
	public float poisonDuration = 10;
	public float perLevelDurationEncrease = 2;
	public float damagePerSecond = 5;
	public float neededVenom = 15;

	public Action<PoisonAttack, Health> Attacked;

	Venom venom;
	/// <summary>
	/// A negative value means UpdateLevel hasn't yet kept the base duration.
	/// </summary>
	float basePoisonDuration = -1;
	List<Health> otherAnimalsHealths;
	List<PoisonedHealth> poisonedHealths;

	public override void AbilityAwake()
	{
		otherAnimalsHealths = new List<Health>();
		poisonedHealths = new List<PoisonedHealth>();

		disableAbilityItself = false;
		venom = GetAbility<Venom>();
		if (venom != null)
		{
			venom.ValueChanged += OnVenomChanged;
		}
		else
		{
			Debug.Log("У животного " + this.animal.name + " нет абилки Venom!");
		}
		base.AbilityAwake();
	}

	public override void AbilityStart()
	{
		base.AbilityStart();
		trigger.itemCheckers.Add(this);
	}

    public override void Act()
    {
        base.Act();

        // Venom is a Unity object, so this test also fails once it is destroyed.
        if (venom)
        {
            venom.Value -= neededVenom;
        }

		animal.animators.ForEach(animator =>
		{
			animator.SetTrigger("poisonAttack");
		});

        foreach (Health health in otherAnimalsHealths)
        {
            if (health == null)
                continue;

            var ph = poisonedHealths.Find(o => o.health == health);
            if (ph == null)
            {
                ph = new PoisonedHealth(health);
                // Unsubscribing first leaves exactly one OnAnimalDies handler per health, even if
                // one was added before.
                health.Death -= OnAnimalDies;
                health.Death += OnAnimalDies;
                poisonedHealths.Add(ph);
            }
            else
            {
                ph.startTime = Time.time;
            }

			// Raised for every target in range, whether new or refreshed.
			if (Attacked != null)
			{
				Attacked(this, ph.health);
			}
        }
    }

    void Update()
    {
        for (var ix = 0; ix < poisonedHealths.Count; ix++)
        {
            // Damage is scaled by frame time, so damagePerSecond is a real rate. Example: 5 per
            // second over a 0.02 s frame deals 0.1. Stepping ix back after a removal keeps the
            // next entry from being skipped.
            if (poisonedHealths[ix].health != null && poisonedHealths[ix].startTime + poisonDuration >= Time.time)
            {
                poisonedHealths[ix].health.ApplyDamage(this, "Poisoned", damagePerSecond * Time.deltaTime);
            }
            else
            {
                poisonedHealths.RemoveAt(ix);
                ix--;
            }
        }
    }

    void OnVenomChanged(StatAbility stat, float delta)
    {
        // Below the cost the ability drops its own activator; at or above the cost it adds it
        // back.
        if (venom.Value < neededVenom)
        {
            RemoveActivator(this);
        }
        else
        {
            AddActivator(this);
        }
    }

    void OnAnimalDies(Health health, string message)
    {
        // Dead targets stop taking poison at once instead of waiting for their time to run out.
        poisonedHealths.RemoveAll(o => o.health == health);
    }

    public override void UpdateLevel()
    {
        // The increase is added to the base duration, kept from the first call, so repeated level
        // updates don't add up.
        if (basePoisonDuration < 0)
            basePoisonDuration = poisonDuration;
        // Example: base 10, increase 2 and level 3 give 16.
        poisonDuration = basePoisonDuration + perLevelDurationEncrease * level;
    }

    public void CheckItem(GameObject item)
    {
        var a = item.GetComponent<Animal>();
        // Only animals on a different side that have a Health are tracked. UncheckItem applies the
        // same test, so it removes what this method added.
        if (a != null && (a.side != animal.side))
        {
            var hp = a.GetAbility<Health>();
            if (hp != null)
            {
                otherAnimalsHealths.Add(hp);
            }
        }
    }

    public void UncheckItem(GameObject item)
    {
        var a = item.GetComponent<Animal>();
        if (a != null && (a.side != animal.side))
        {
            var hp = a.GetAbility<Health>();
            if (hp != null)
            {
                otherAnimalsHealths.Remove(hp);
            }
        }
    }
}
