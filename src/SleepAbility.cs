/*
 * Puts the animal to sleep, either when the player uses the ability or when Sleepinness forces it.
 * SleepCoroutine freezes the animal, deactivates its other abilities and fades the screen. It then
 * pauses game time for six real seconds and afterwards restores everything, fills health and adds
 * the given amount to Sleepinness. The ability's own activator marks a sleep in progress, and each
 * Home seen by the trigger adds another activator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Prefix("Сон", null, PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(Sleepinness))]
public class SleepAbility : ActiveAbility, IItemChecker
{
    public Sprite sleepSprite;
    public PlayerTriggerCollider triggerCollider;
    public float sleepTime = 5f;
    public float forcedSleepRegen = 30f;

    Sleepinness sleepiness;
    Health health;
    Home home;

    List<Ability> disabledAbilities;

    Coroutine sleepCoroutine;

    public override void AbilityStart()
    {
        base.AbilityStart();

        health = GetAbility<Health>();
        sleepiness = GetAbility<Sleepinness>();
        triggerCollider.itemCheckers.Add(this);
        gameObject.SetActive(false);
    }

    public override void Act()
    {
        base.Act();

        // Sleeping by choice restores 10000, which fills wakefulness; only forced sleep uses the
        // smaller forcedSleepRegen. It holds itself as an activator while it runs, as a forced sleep
        // does, so no forced sleep starts over it.
        AddActivator(this);
        StartCoroutine(SleepCoroutine(10000f));
    }

    #region IItemChecker

    public void CheckItem(GameObject item)
    {
        var home = item.GetComponent<Home>();
        if (home != null)
        {
            this.home = home;
            AddActivator(item);
        }
    }

    public void UncheckItem(GameObject item)
    {
        RemoveActivator(item);
    }

    #endregion

    public void ForcedSleep()
    {
        // Not again while one is under way: its wake-up hands Sleepinness back (which ticks at once)
        // before the refill.
        if (activators.Contains(this)) return;
        AddActivator(this);

        // Only coroutines started here are stored, so this can stop only an earlier forced sleep.
        if (sleepCoroutine != null)
        {
            StopCoroutine(sleepCoroutine);
        }
        sleepCoroutine = StartCoroutine(SleepCoroutine(forcedSleepRegen));
    }
        

    IEnumerator SleepCoroutine(float sleepinnessRegen)
    {
        button.gameObject.SetActive(false);

        if(animal.cc != null)
            animal.cc.enabled = false;

        // The original constraints are saved before freezing so they can be put back on wake. None
        // is used when there is no Rigidbody.
        var constraints = animal.rb == null
            ? RigidbodyConstraints.None
            : animal.rb.constraints;

        // Only abilities whose objects are active are deactivated, and only those get the
        // deactivator removed on wake.
        disabledAbilities = new List<Ability>();
        foreach (var ability in animal.abilities)
        {
            if (ability != this && ability.gameObject.activeSelf)
            {
                disabledAbilities.Add(ability);
                ability.AddDeactivator(this);
            }
        }

        // Locks tipping and vertical movement, while the body can still turn around Y and move in
        // X and Z.
        if (animal.rb != null)
            animal.rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;

        UIController.Instance.SetControlButtons(false);
        UIController.Instance.FadeTo(Color.black, 1f);

        yield return new WaitForSeconds(1.5f);

        // With timeScale at 0, WaitForSeconds would never finish, so the wait below counts real
        // time instead.
        Time.timeScale = 0.0f;

        UIController.Instance.ShowProgressBar(sleepSprite, 0f, 1f, 5f);

        float startTime = Time.realtimeSinceStartup;

        // Waits 6 seconds of real time, yielding one frame at a time.
        while (startTime + 6f > Time.realtimeSinceStartup)
        {
            yield return 0;
        }

        Time.timeScale = 1f;

        UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1f);
        UIController.Instance.SetControlButtons(true);

        if (animal.rb != null)
            animal.rb.constraints = constraints;
        if (animal.cc != null)
            animal.cc.enabled = true;
        
        foreach (var ability in disabledAbilities)
        {
            ability.RemoveDeactivator(this);
        }

        // Health is always refilled, and Sleepinness gets the amount the caller chose. The
        // activator is dropped last.
        this.health.Value = this.health.maxValue;
        this.sleepiness.Regen(sleepinnessRegen);

        RemoveActivator(this);
    }
}
