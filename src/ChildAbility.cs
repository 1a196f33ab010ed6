/*
 * Drives a child animal: at start it switches off the ally and peaceful behaviour of parentFemale
 * and points her path finding at the child, and on each Act it sends the child to a random spot
 * around its home's spawn target. While active it also holds its own peaceful and ally abilities
 * off. ForceStart lets ParentAbility run this start logic on children it spawns.
 */
using BralaRel;
using UnityEngine;

[RequiredAbility(typeof(PeacefulAbility),typeof(PathFindAbility), typeof(AllyAbility))]
[TargetRefresh(refreshType = RefreshMask.Timer, refreshMin = 0.2f, refreshMax = 5f, refreshTime = 2f)]
[Prefix("Ребенок", "Child", PrefixAttribute.PrefixType.Show)]
public class ChildAbility : PassiveAbility
{
    public Home home;
    public Animal parentFemale;
    public ParentAbility parent;

    private PathFindAbility pathFindAbility;
    private PeacefulAbility peacefulAbility;
    private AllyAbility allyAbility;
    /// <summary>
    /// Helper object moved on each Act and used as the path-finding target; it is created only when
    /// home is set.
    /// </summary>
    private Transform runTargetTransform;

    private PeacefulAbility parentPeacefulAbility;
    private AllyAbility parentAllyAbility;
    private PathFindAbility parentPathFindAbility;
    public float eatFoodRadius = 0.5f;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        pathFindAbility = this.GetAbility<PathFindAbility>();
        peacefulAbility = this.GetAbility<PeacefulAbility>();
        allyAbility = this.GetAbility<AllyAbility>();
    }

    public override void AbilityStart()
    {
        if (parentFemale != null)
        {
            parentAllyAbility = parentFemale.GetAbility<AllyAbility>();
            parentAllyAbility.AddDeactivator(this);

            parentPeacefulAbility = parentFemale.GetAbility<PeacefulAbility>();
            parentPeacefulAbility.AddDeactivator(this);

            parentPathFindAbility = parentFemale.GetAbility<PathFindAbility>();
            // The parent's path finding follows the child's transform.
            parentPathFindAbility.SetTarget(this, transform);
        }

        if (home != null)
        {
            runTargetTransform = new GameObject("childRunTarget").transform;
            runTargetTransform.position = home.spawnObjectsTarget.position;
        }
        base.AbilityStart();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        peacefulAbility.AddDeactivator(this);
        allyAbility.AddDeactivator(this);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        allyAbility.RemoveDeactivator(this);
    }

    public void ForceStart()
    {
        AbilityStart();
    }

    public override void Act()
    {
        base.Act();
        if(home != null)
        {
            // Offsets lie in a square of side 2 × eatFoodRadius: radius 0.5 with random values 0.4
            // and -1 gives an offset of (0.2, 0, -0.5).
            var xDelta = Random.Range(-1f, 1f) * eatFoodRadius;
            var zDelta = Random.Range(-1f, 1f) * eatFoodRadius;
            runTargetTransform.position = home.spawnObjectsTarget.position + new Vector3(xDelta, 0f, zDelta);
            pathFindAbility.SetTarget(this, runTargetTransform);
        }
    }
}
