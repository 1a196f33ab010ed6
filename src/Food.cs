/*
 * Holds edible item state and the bite logic: Check finds a Food on an object or its parents, and
 * Eat advances progress; at 1 it either resets progress (infinite) or removes the component and
 * hands the object to DestroyManager. Awake derives a size from renderer bounds when size is 0 and
 * collects the colliders that SetTrigger switches together. The file also holds Satiety, a stat
 * that damages Health while it is at 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Food : MonoBehaviour
{
    public Action<Food> Destroyed;
    public float size = 3.5f;
    public float healthRestore = 15;
    public float satietyRestore = 15;
    public Transform grabPosition;
    public bool cantEatThis;
    public bool infinite;
    /// <summary>
    /// Eating progress from 0 to 1; reaching 1 finishes the food.
    /// </summary>
    public float progress;
    public bool isSpecial;
    public bool needToDestroyParent;
    public List<Collider> colliders;
    public bool isBag;

    public static Food Check(GameObject target)
    {
        if (target == null)
            return null;
        var food = target.GetComponent<Food>();
        if (food == null)
            food = target.GetComponentInParent<Food>();
        // cantEatThis hides the food from every caller of Check.
        if (food != null && food.cantEatThis)
            return null;
        return food;
    }

    void Awake()
    {
        // Only an explicit 0 triggers this; the result is the sum of each child renderer's bounds
        // diagonal.
        if (size == 0)
        {
            var renderers = GetComponentsInChildren<Renderer>();
            foreach (var item in renderers)
            {
                size += item.bounds.size.magnitude;
            }
        }
        colliders = new List<Collider>(GetComponentsInChildren<Collider>());
        for (int a = 0; a < colliders.Count; a++)
        {
            // Triggers are dropped while more than one collider is left, so at least one remains:
            // [trigger, solid] becomes [solid], and [trigger, trigger] keeps one; a-- revisits the
            // index that shifted down.
            if (colliders[a].isTrigger && colliders.Count > 1)
            {
                colliders.RemoveAt(a);
                a--;
            }
        }
    }

    public float Eat(EatAbility target, float damage)
    {
        // Both progress readings are clamped to 1, so the return value is the progress actually
        // gained this call.
        var oldProgress = progress >= 1 ? 1 : progress;
        if (progress < 1)
        {
            progress += damage;
            if (progress >= 1)
            {
                target.Ate(this);
                if (!infinite)
                {
                    // Only this component is destroyed here; the GameObject is passed to
                    // DestroyManager just below.
                    Destroy(this);
                    var anim = GetComponent<Animal>();
                    if (anim != null)
                        anim.enabled = false;
                    DestroyManager.Destroy(gameObject);
                    if (needToDestroyParent)
                    {
                        // The parent is destroyed only when this object is its last child.
                        if (transform.parent.childCount == 1)
                        {
                            DestroyManager.Destroy(transform.parent.gameObject);
                        }
                    }
                    else
                    {
                        transform.SetParent(null);
                    }
                }
                else
                {
                    progress = 0;
                }
            }
        }
        var newProgress = progress >= 1 ? 1 : progress;
        return newProgress - oldProgress;
    }

    public void SetTrigger(bool isTrigger)
    {
        foreach (var item in colliders)
        {
            item.isTrigger = isTrigger;
        }
    }

    /// <summary>
    /// Raises Destroyed so EatAbility and GrabAbility drop this food from their activators.
    /// </summary>
    private void OnDestroy()
    {
        if (Destroyed != null)
            Destroyed(this);
    }
}

[RequiredAbility(typeof(Health), typeof(EatAbility))]
[Prefix("Сытость", null, PrefixAttribute.PrefixType.Show)]

public class Satiety : StatAbility
{
    public float damageSpeed = 1f;

    Health health;

    public override void AbilityStart()
    {
        base.AbilityStart();
        health = GetAbility<Health>();
    }

    public override void Act()
    {
        base.Act();
        // Damage applies only at exactly 0 and is damageSpeed times refreshTime per tick: 1 × 0.5
        // gives 0.5 damage.
        if (Value == 0)
        {
            health.ApplyDamage(this, "starving", damageSpeed * refreshTime);
        }
    }
}
