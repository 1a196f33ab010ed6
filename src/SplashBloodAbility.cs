/*
 * Spawns a random blood particle prefab at the animal each time its health takes damage and
 * destroys it after five seconds. When the game settings turn blood off, the ability deactivates
 * itself at start and never fetches Health, so the handler is never attached.
 */
using System;
using UnityEngine;

[RequiredAbility(typeof(Health))]
[Prefix("Всплески крови", null, PrefixAttribute.PrefixType.Show)]
public class SplashBloodAbility : Ability
{
    Health health;

    public override void AbilityStart()
    {
        if (GamePrefabs.Prefabs.useBlood)
        {
            health = GetAbility<Health>();
        }
        else
        {
            AddDeactivator(this);
        }

        base.AbilityStart();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        if (health != null)
        {
            // Reactivation runs this twice (from OnEnable and from ChangeState): off first, so one
            // handler stays; OnDeactivate removes it.
            health.Damaged -= OnDamage;
            health.Damaged += OnDamage;
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        if (health != null)
        {
            health.Damaged -= OnDamage;
        }
    }

    public void OnDamage(UnityEngine.Object source, Health health, string message)
    {
        // The effect appears at the animal's position, not at the point of the hit.
        var splash = Instantiate(GamePrefabs.Prefabs.bloodParticles.RandomItem(), 
                                             animal.animalTransform.position, 
                                             animal.animalTransform.rotation);
        Destroy(splash, 5f);
    }
}
