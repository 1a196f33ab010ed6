/*
 * Keeps a boss near where it spawned. On start it drops a marker at its own position, and on each
 * Act it sends the boss back to that marker once it strays past letGoRadius, switching its
 * aggression off.
 */
using UnityEngine;
using BralaRel;

[RequiredAbility(typeof(AgressiveAbility),typeof(PathFindAbility),typeof(AttackAbility))]
[Prefix("Босс", "Boss")]
[TargetRefresh(refreshType = RefreshMask.Timer, refreshTime = 2, refreshMin = 0.2f, refreshMax = 5)]
public class BossAbility : PassiveAbility
{
    Transform startPos;
    AgressiveAbility agressiveAbility;
    PathFindAbility pathFindAbility;

    /// <summary>
    /// Compared against straight-line distance, not path length. For example, a boss 25 units from
    /// its marker is sent home under the default of 20.
    /// </summary>
    public float letGoRadius = 20;

    public override void AbilityStart()
    {
        // The marker is its own scene object under the map marks container, so it stays put while
        // the boss moves; OnDestroy removes it again.
        startPos = new GameObject("BossStartPos").transform;
        startPos.position = animal.animalTransform.position;
        startPos.SetParent(GameManager.Instance.mapMarksContainer);
        agressiveAbility = GetAbility<AgressiveAbility>();
        pathFindAbility = GetAbility<PathFindAbility>();
        base.AbilityStart();
    }

    public override void Act()
    {
        base.Act();
        // Chasing or not: beyond letGoRadius the boss gives up and walks back to its start.
        float dist = Vector3.Distance(animal.animalTransform.position, startPos.position);
        if (dist > letGoRadius)
        {
            pathFindAbility.SetTarget(agressiveAbility, startPos);
            agressiveAbility.activated = false;
        }
    }

    private void OnEnable()
    {
        OnActivate();
    }

    private void OnDisable()
    {
        OnDeactivate();
    }

    private void OnDestroy()
    {
        if (startPos != null)
            Destroy(startPos.gameObject);
    }
}
