using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steers a bot toward its target in a straight line on the XZ plane. moveDirection is the input
/// the move abilities read: x turns (positive to the right), z goes forward, y stays 0. The bot
/// stops once within reachDistance of the target, or when another ability marks it reached.
/// </summary>
[TargetRefresh(refreshType = RefreshMask.Update)]
public class PathFindAbility : PassiveAbility
{
    [Header("Path Find")]
    public Transform target;

    public float reachDistance = 1.5f;

    /// <summary>
    /// Set by abilities whose trigger touches the target; SetTarget clears it for a new target.
    /// </summary>
    public bool targetReached;

    /// <summary>
    /// When reached, keep turning to face the target.
    /// </summary>
    public bool needToLookAtTarget;

    public int graphMask = -1;

    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public Vector3 moveDirection;

    private Dictionary<string, bool> tagAvailability = new Dictionary<string, bool>();

    public bool TargetReached
    {
        get
        {
            if (targetReached)
            {
                return true;
            }
            return target != null && (target.position - animal.animalTransform.position).XZ().magnitude <= reachDistance;
        }
    }

    public void SetTarget(Object source, Transform target)
    {
        if (this.target != target)
        {
            targetReached = false;
        }
        this.target = target;
    }

    /// <summary>
    /// Marks ground with this tag (for example "water" or "home") as walkable or not.
    /// </summary>
    public void SetTagAvailability(string tag, bool available)
    {
        tagAvailability[tag] = available;
    }

    public override void Act()
    {
        base.Act();
        if (target == null)
        {
            moveDirection = Vector3.zero;
            return;
        }

        Vector3 toTarget = (target.position - animal.animalTransform.position).XZ();
        Vector3 forward = animal.animalTransform.forward.XZ().normalized;
        Vector3 right = animal.animalTransform.right.XZ().normalized;
        Vector3 direction = toTarget.normalized;
        float side = Vector3.Dot(direction, right);
        float ahead = Vector3.Dot(direction, forward);

        // A target behind gets a full turn toward its side and no forward speed; forward speed
        // falls off with the angle (squared), so a bot turns before it walks and does not circle.
        float turn = ahead < 0f ? (side < 0f ? -1f : 1f) : side;
        float go = ahead > 0f ? ahead * ahead : 0f;

        if (TargetReached)
        {
            moveDirection = needToLookAtTarget && toTarget.sqrMagnitude > 0.0001f ? new Vector3(turn, 0f, 0f) : Vector3.zero;
        }
        else
        {
            moveDirection = new Vector3(turn, 0f, go);
        }
    }
}
