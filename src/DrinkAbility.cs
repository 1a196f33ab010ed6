/*
 * Lets the animal drink: water-layer objects reported by the trigger become activators, and a
 * downward raycast each frame must also hit something before the ability is active. Act adds 20 to
 * the WaterStat value.
 */
using UnityEngine;
[RequiredAbility(typeof(WaterStat))]
[Prefix("Способность пить",  "воду", PrefixAttribute.PrefixType.Show)]
public class DrinkAbility : ActiveAbility, IItemChecker
{
    public PlayerTriggerCollider trigger;

    [Header("Пивот абилки должен находится в позиции, откуда будет Raycast")]
    public LayerMask raycastLayerMask;
    public float raycastDistance = 1;

    bool raycasted;

    WaterStat stat;

    LayerMask waterLayer;

    public override void AbilityAwake()
    {
        disableAbilityItself = false;
        base.AbilityAwake();
    }

    public override void AbilityStart()
    {
        base.AbilityStart();
        trigger.itemCheckers.Add(this);
        waterLayer = LayerMask.NameToLayer("Water");
        stat = GetAbility<WaterStat>();
    }

    public override void Act()
    {
        base.Act();
        stat.Value += 20;
    }

    protected override void Update()
    {
        base.Update();
        Ray ray = new Ray(transform.position, Vector3.down);
        RaycastHit hit;
        // The hit itself is not kept; only whether something lies within raycastDistance below the
        // ability's pivot counts, and trigger colliders count as hits too.
        raycasted = Physics.Raycast(ray, out hit, raycastDistance, raycastLayerMask, QueryTriggerInteraction.Collide);
    }

    protected override void CheckState()
    {
        // Active needs no deactivators, at least one water object inside the trigger, and a hit
        // from this frame's raycast.
        active = deactivators.Count == 0 && activators.Count > 0 && raycasted;
    }

    public void CheckItem(GameObject item)
    {
        // Compared by layer index against the value resolved in AbilityStart.
        if (item.layer == waterLayer)
        {
            AddActivator(item);
        }
    }

    public void UncheckItem(GameObject item)
    {
        if (item.layer == waterLayer)
        {
            RemoveActivator(item);
        }
    }
}
