/*
 * Chooses which of an animal's move abilities is in use by deactivating every other one, and tries
 * to match the move type of whatever the path finder is targeting. A requested switch that another
 * deactivator blocks is remembered and retried on each Act until it goes through. Listeners learn
 * of each switch through MoveTypeChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Prefix("Смена типа передвижения", "Change move type. Необходима для переключения между несколькими способами передвижения. Лучше выключить, если включен только один способ.")]
[TargetRefresh(refreshType = RefreshMask.All, refreshTime = 0.5f, preferredRefresh = RefreshType.TimedDelay, refreshMin = 0.2f, refreshMax = 5)]
public class ChangeMoveTypeAbility : PassiveAbility
{
    PathFindAbility pathFind;
    public System.Action<BaseMoveAbility> MoveTypeChanged;
    Transform prevTarget;
    internal Animal targetAnimal;
    internal BaseMoveAbility targetMove;
    internal BaseMoveAbility currentMove;
    /// <summary>
    /// Filled once in AbilityAwake, so moves added later are not considered.
    /// </summary>
    List<BaseMoveAbility> moves;

    /// <summary>
    /// Finds the path finder and the moves, then runs the base awake hook.
    /// </summary>
    public override void AbilityAwake()
    {
        pathFind = GetAbility<PathFindAbility>();
        moves = GetAbilities<BaseMoveAbility>();
        base.AbilityAwake();
    }

    public override void Act()
    {
        base.Act();

        if (targetMove != null)
        {
            ChangeMoveType(targetMove);
        }

        // The target's Animal is looked up only when the target transform changes, not on every
        // Act.
        if (prevTarget != pathFind.target)
        {
            prevTarget = pathFind.target;
            if (prevTarget != null)
            {
                targetAnimal = pathFind.target.GetComponent<Animal>();
            }
            else
            {
                targetAnimal = null;
            }
        }
        if (targetAnimal != null)
        {
            List<BaseMoveAbility> otherMoves = targetAnimal.GetAbilities<BaseMoveAbility>();
            if (otherMoves != null)
            {

                // Only the target's active moves count. The first one in the target's order that
                // this animal also has, matched by exact type, is chosen.
                otherMoves.RemoveAll(o => !o.active);
                while (otherMoves.Count > 0)
                {
                    BaseMoveAbility t = moves.Find(o => o.GetType() == otherMoves[0].GetType());
                    if (t != null)
                    {
                        ChangeMoveType(t);
                        break;
                    }
                    otherMoves.RemoveAt(0);
                }
            }
        }
    }

    public void ChangeMoveType(BaseMoveAbility move)
    {
        // For a non-player, a move held off by any other deactivator is queued in targetMove
        // instead of switched. currentMove and the event are still updated in that case.
        if (!playerAbility && move.deactivators.Exists(o => o != this))
        {
            targetMove = move;
        }
        else
        {
            targetMove = null;
            foreach (BaseMoveAbility t in moves)
            {
                if (t != move)
                    t.AddDeactivator(this);
            }
            move.RemoveDeactivator(this);
        }
        currentMove = move;
        if (MoveTypeChanged != null)
            MoveTypeChanged(move);
    }
}
