/*
 * Keeps an animal floating on water. Each Act casts a ray down from 10 units above. When a
 * Water-layer hit is near enough, it stops ground rotation, slows movement, suspends listed
 * abilities, turns off gravity and moves the body to the water level plus a sine bob. Otherwise,
 * or when the ability is deactivated, these changes are undone. The activated flag makes each
 * change happen once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequiredAbility(typeof(MoveAbility))]
[Prefix("Ядовитая", "Poison")]
[TargetRefresh(refreshType = RefreshMask.Updates, preferredRefresh = PassiveAbility.RefreshType.FixedUpdate)]
public class WaterSurfAbility : PassiveAbility
{
    public LayerMask layerMask;
    public float speedMultiplier = 0.3f;
    public Ability[] abilitiesToDeactivate;
    public float sinSpeed = 1f;
    public float amplitude = 0.15f;
    int waterLayer;
    float time;
    MoveAbility move;
    bool rotateToGround;
    bool activated;
    float lastSinValue;
    public override void AbilityStart()
    {
        base.AbilityStart();
        // If no "Water" layer exists this is -1, and no hit can match.
        waterLayer = LayerMask.NameToLayer("Water");
        var pathfind = GetAbility<PathFindAbility>();
        if (pathfind != null)
        {
            pathfind.SetTagAvailability("water", true);
        }
        move = GetAbility<MoveAbility>();
        if (move != null)
        {
            // The original setting is kept so Deactivate can restore it.
            rotateToGround = move.rotateToGround;
        }
        else
        {
            // Without a MoveAbility the ability deactivates itself.
            AddDeactivator(this);
        }
    }
    public override void Act()
    {
        base.Act();
        // The bob scales with the animal's vertical scale: 0.15 at scale 2 gives 0.3.
        float scaledAmplitude = amplitude * animal.animalTransform.localScale.y;
        // The ray reaches twice the scaled amplitude below the body, and trigger colliders count
        // as hits.
        var hits = new List<RaycastHit>(Physics.RaycastAll(transform.position + Vector3.up * 10f, Vector3.down, 10f + scaledAmplitude * 2, layerMask, QueryTriggerInteraction.Collide));
        if (hits.Exists(o => o.collider.gameObject.layer == waterLayer)) 
        {
            var water = hits.Find(o => o.collider.gameObject.layer == waterLayer);
            // Floats only while the surface plus the amplitude is at or above the body: with the
            // surface at 0 and amplitude 0.3, a body at 0.2 floats and one at 0.5 does not.
            if (water.point.y + scaledAmplitude >= transform.position.y)
            {
                Activate();
                var eulers = animal.animalTransform.eulerAngles;
                // An x angle above 180 becomes negative, for example 350 becomes -10, so the lerp
                // takes the short way.
                if(eulers.x > 180)
                {
                    eulers.x -= 360;
                }
                // Blends the rotation by refreshTime each call.
                animal.animalTransform.rotation = Quaternion.Euler(Vector3.Lerp(eulers, animal.animalTransform.eulerAngles.YZ(), refreshTime));
                if (animal.cc != null)
                    animal.cc.Move((water.point.y - transform.position.y + scaledAmplitude * Mathf.Sin(Time.time * sinSpeed)) * Vector3.up);
                else
                    animal.animalTransform.Translate((water.point.y - transform.position.y + scaledAmplitude * Mathf.Sin(Time.time * sinSpeed)) * Vector3.up);
            }
            else
            {
                Deactivate();
            }
        }
        else
        {
            Deactivate();
        }
    }

    void Activate()
    {
        if (!activated)
        {
            move.rotateToGround = false;
            // The multiplier is keyed by this; Deactivate sets it back to 1.
            move.AddMultiplier(this, speedMultiplier);
            foreach (var a in abilitiesToDeactivate)
            {
                // Only abilities this animal has are suspended, using this as the deactivator so
                // Deactivate can lift it.
                if (animal.abilities.Contains(a))
                    a.AddDeactivator(this);
            }
            activated = true;
            animal.useGravity = false;
        }
    }

    void Deactivate()
    {
        if (activated)
        {
            move.rotateToGround = rotateToGround;
            move.AddMultiplier(this, 1f);
            foreach (var a in abilitiesToDeactivate)
            {
                if (animal.abilities.Contains(a))
                    a.RemoveDeactivator(this);
            }
            // Gravity comes back only while movement is active.
            if (move.active)
                animal.useGravity = true;
            activated = false;
        }
    }

    /// <summary>
    /// Undoes any surf changes when the ability itself is deactivated.
    /// </summary>
    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        Deactivate();
    }
}
