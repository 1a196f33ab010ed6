/*
 * Drives a car along path-find graph 2 between random car points. When it collides with an animal
 * of another side, it deals that animal 50 damage, freezes and disables itself, schedules its own
 * destruction after 120 seconds and takes infinite damage.
 */
using System.Collections.Generic;
using UnityEngine;

[Prefix("Автомобиль", "Car")]
[RequiredAbility(typeof(PathFindAbility))]
[TargetRefresh(refreshType = RefreshMask.Timer, refreshTime = 2, refreshMin = 0.2f, refreshMax = 5)]
public class CarAbility : PassiveAbility
{
    PathFindAbility pathFind;
    public override void AbilityStart()
    {
        pathFind = GetAbility<PathFindAbility>();
        // The graph mask is set before any target is chosen, so every route uses graph 2.
        pathFind.graphMask = 2;
        this.animal.collisionCheckers.Add(this);
        base.AbilityStart();
    }
    public override void Act()
    {
        base.Act();
        // A new random car point is chosen when there is no target or the current one has been
        // reached, so the car keeps driving.
        if (pathFind.target == null || pathFind.TargetReached)
        {
            pathFind.SetTarget(this, GamePrefabs.Prefabs.carPoints.RandomItem());
        }
    }

    public override void AnimalOnCollisionEnter(Collision col)
    {
        Animal dude = col.gameObject.GetComponent<Animal>();
        if (dude!=null)
            if (dude.side != this.animal.side)
            {
                // Unregistering first means later collisions no longer reach this handler.
                this.animal.collisionCheckers.Remove(this);
                AddDeactivator(this);
                this.animal.rb.constraints = RigidbodyConstraints.FreezeAll;
                if (this.animal.cc != null)
                    this.animal.cc.enabled = false;
                Health dudeHelth = dude.GetAbility<Health>();
                if (dudeHelth != null)
                    dudeHelth.ApplyDamage(this, "hit by car", 50, false, true);
                Destroy(this.gameObject, 120);
                Health health = this.animal.GetAbility<Health>();
                if (health != null)
                    health.ApplyDamage(this, "broke", Mathf.Infinity, true, true);
            }
    }
}
