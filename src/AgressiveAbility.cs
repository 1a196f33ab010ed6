/*
 * Makes an animal chase a target, the player by default, once it comes within agressiveRadius, and
 * give up when the target gets beyond letItGoRadius of the spot where the chase began. Each timed
 * Act switches between these two states, suspends the PeacefulAbility while chasing and steers the
 * shared PathFindAbility. While chasing, the ability is registered with the trigger collider,
 * whose CheckItem and UncheckItem calls keep otherAnimals, the enemies in reach. While that list
 * is non-empty, movement is paused and AttackAbility acts. Damage from an ability redirects the
 * path toward the attacker's animal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Prefix("Агрессивный", "Agressive", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(
    typeof(PeacefulAbility),
    typeof(PathFindAbility),
    typeof(AttackAbility)
    )]
[TargetRefresh(preferredRefresh = PassiveAbility.RefreshType.TimedDelay,
    refreshType = RefreshMask.UpdateOrTimer,
    refreshTime = 2f,
    refreshMin = 0.5f,
    refreshMax = 5f)]
public class AgressiveAbility : PassiveAbility, IItemChecker
{
    public PlayerTriggerCollider triggerCollider;

    public float agressiveRadius = 20;
    public float letItGoRadius = 30;

    private float agressiveRadiusSquared;
    private float letItGoRadiusSquared;

    private Transform player;
    private Transform targetForAttack;

    private PeacefulAbility peaceful;
    private PathFindAbility pathFinder;
    private AttackAbility attackAbility;
    private Health health;
    private List<MoveAbility> moves;

    public bool activated;

    private Vector3 agressiveStartPos;

    private List<Animal> otherAnimals;

    public override void AbilityStart()
    {
        // Radii are squared once so Act can compare them with sqrMagnitude and take no square
        // roots, so later edits to either radius have no effect. Example: 20 and 30 become 400 and
        // 900.
        agressiveRadiusSquared = agressiveRadius * agressiveRadius;
        letItGoRadiusSquared = letItGoRadius * letItGoRadius;
        otherAnimals = new List<Animal>();
        player = Player.Instance.transform;
        peaceful = GetAbility<PeacefulAbility>();
        pathFinder = GetAbility<PathFindAbility>();
        attackAbility = GetAbility<AttackAbility>();
        moves = GetAbilities<MoveAbility>();
        health = GetAbility<Health>();
        if (health != null)
        {
            health.Damaged += OnDamaged;
        }
        targetForAttack = player;

        pathFinder.needToLookAtTarget = true;
        base.AbilityStart();
    }

    private void OnDamaged(UnityEngine.Object source, Health health, string message)
    {
        if (active)
        {
            Ability soureAbility = source as Ability;
            if (soureAbility != null)
            {
                // Only damage whose source is an Ability redirects the path; other sources, and
                // damage taken while inactive, are ignored.
                pathFinder.SetTarget(this, soureAbility.animal.animalTransform);
            }
        }
    }

    public override void Act()
    {
        base.Act();
        if (!activated)
        {
            //If in radius -> go
            float playerDistanceSquared = (animal.animalTransform.position - targetForAttack.position).sqrMagnitude;
            // Example with the defaults: a target 15 units away gives 225, below 400, so the chase
            // starts; at 21 units, 441 does not.
            if (playerDistanceSquared < agressiveRadiusSquared)
            {
                activated = true;
                agressiveStartPos = animal.animalTransform.position;

                //Peaceful ability deactivation
                if (peaceful != null)
                {
                    peaceful.AddDeactivator(this);
                }

                //Change path target
                pathFinder.SetTarget(this, targetForAttack);

                triggerCollider.itemCheckers.Add(this);
            }
        }
        else
        {
            //If to far from spawn position -> back
            float playerDistanceSquared = (agressiveStartPos - targetForAttack.position).sqrMagnitude;
            // The leash is measured from agressiveStartPos, not from the animal. Example: with
            // letItGoRadius 30 the chase ends once the target is more than 30 units (900 squared)
            // from that spot, wherever the animal has run.
            if (playerDistanceSquared > letItGoRadiusSquared)
            {
                activated = false;

                //Peaceful ability activation
                if (peaceful != null)
                {
                    peaceful.RemoveDeactivator(this);
                }

                //Change path target
                pathFinder.SetTarget(this, animal.animalTransform);

                triggerCollider.itemCheckers.Remove(this);
                // The trigger no longer reports leavers, so the enemies met so far are dropped.
                otherAnimals.Clear();
            }
        }

        //If another animals in trigger -> attack
        if (activated && otherAnimals.Count > 0)
        {
            //Don't go
            moves.ForEach(move => move.AddDeactivator(this));

            //Attack
            attackAbility.Act();
        }
        else
        {
            //Go on
            moves.ForEach(move => move.RemoveDeactivator(this));
        }

        // Runs after every branch above and overwrites whatever CheckItem or UncheckItem set for
        // the path target, so the path counts as reached exactly while an enemy is tracked.
        pathFinder.targetReached = otherAnimals.Count > 0;
    }

    /// <summary>
    /// Subscribed to each tracked enemy's Death event; on any such death it drops entries that are
    /// destroyed or have no health left, so attacks stop once no living enemy remains.
    /// </summary>
    private void RecheckAnimals(Health health, string source)
    {
        otherAnimals.RemoveAll(o => o == null || o.GetAbility<Health>().Value <= 0);
    }

    #region CheckItem

    /// <summary>
    /// Reached through the trigger collider's itemCheckers, which Act fills on activation and
    /// empties on release.
    /// </summary>
    public void CheckItem(GameObject item)
    {
        if (item.transform == pathFinder.target)
        {
            pathFinder.targetReached = true;
        }

        Animal animal = item.GetComponent<Animal>();
        // Only animals of another side are tracked; same-side ones can still mark the path target
        // reached above.
        if (animal != null && animal.side != this.animal.side)
        {
            if (targetForAttack == null)
            {
                targetForAttack = player;
            }

            // Duplicates are skipped, and so are animals without health or already dead.
            if (!otherAnimals.Contains(animal))
            {
                Health animalHealth = animal.GetAbility<Health>();
                if (animalHealth != null && animalHealth.Value > 0)
                {
                    otherAnimals.Add(animal);
                    // Removing before adding keeps one Death subscription when the same animal
                    // leaves and enters the trigger again.
                    animalHealth.Death -= RecheckAnimals;
                    animalHealth.Death += RecheckAnimals;
                }
            }
        }
    }

    /// <summary>
    /// Reverses CheckItem for a leaving item; if the leaving animal was the attack target and is
    /// not the player, the target falls back to the player.
    /// </summary>
    public void UncheckItem(GameObject item)
    {
        if (item.transform == pathFinder.target)
        {
            pathFinder.targetReached = false;
        }

        Animal animal = item.GetComponent<Animal>();
        if (animal != null)
        {
            otherAnimals.Remove(animal);
            if (animal.animalTransform == targetForAttack && animal.animalTransform != player)
            {
                targetForAttack = player;
            }
        }
    }
    #endregion CheckItem
}
