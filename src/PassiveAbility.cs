/*
 * Runs an ability's Act in a loop chosen by its RefreshType: every frame, every physics step or
 * every refreshTime seconds. The loop starts on activation and ends on deactivation or when active
 * turns false. A type still unset on activation is filled from the class's TargetRefresh
 * attribute, and an optional delay postpones the next Act.
 */
using System.Collections;
using UnityEngine;

public abstract class PassiveAbility : Ability
{
    public enum RefreshType
    {
        None = 1,

        Update = 2,
        FixedUpdate = 4,
        TimedDelay = 8,

        OnActivate = 16,
        OnDeactivate = 32
    }

    [HideInInspector]
    public RefreshType type;

    [Header("Passive")]
    public float refreshTime;
    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public float delay;

    private Coroutine mainCoroutine;

    protected override void OnActivate()
    {
        base.OnActivate();
        // Zero means unset. None, OnActivate, OnDeactivate or a class without the attribute start
        // no loop in the switch below.
        if (type == 0) ApplyTargetRefresh();
        // Stopping first keeps repeated activations from running two loops at once.
        StopMainCoroutine();
        switch (type)
        {
            case RefreshType.TimedDelay:
                mainCoroutine = StartCoroutine(TimedCoroutine());
                break;
            case RefreshType.FixedUpdate:
                mainCoroutine = StartCoroutine(FixedUpdateCoroutine());
                break;
            case RefreshType.Update:
                mainCoroutine = StartCoroutine(UpdateCoroutine());
                break;
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        StopMainCoroutine();
    }

    /// <summary>
    /// Hands on the class's [TargetRefresh] values: its preferred refresh (else the first one its
    /// mask allows) and its refresh time, where the scene set none.
    /// </summary>
    private void ApplyTargetRefresh()
    {
        var target = (TargetRefreshAttribute)System.Attribute.GetCustomAttribute(GetType(), typeof(TargetRefreshAttribute));
        if (target == null) return;
        int mask = (int)target.refreshType;
        // mask & -mask keeps only the lowest set bit; for example, a mask of 10 (binary 1010)
        // yields 2, the Update value.
        type = target.preferredRefresh != 0 ? target.preferredRefresh : (RefreshType)(mask & -mask);
        // A refreshTime set in the scene wins over the attribute's.
        if (refreshTime == 0) refreshTime = target.refreshTime;
    }

    private void StopMainCoroutine()
    {
        if (mainCoroutine != null)
        {
            StopCoroutine(mainCoroutine);
            mainCoroutine = null;
        }
    }

    private IEnumerator UpdateCoroutine()
    {
        while (active)
        {
            if (delay != 0)
            {
                yield return Delay();
            }
            // Overwritten with the frame time on every pass so Act can scale by it, as Endurance
            // does; a scene value only matters for TimedDelay.
            refreshTime = Time.deltaTime;
            Act();
            yield return null;
        }
    }

    private IEnumerator FixedUpdateCoroutine()
    {
        while (active)
        {
            if (delay != 0)
            {
                yield return Delay();
            }
            refreshTime = Time.fixedDeltaTime;
            Act();
            yield return new WaitForFixedUpdate();
        }
    }

    private IEnumerator TimedCoroutine()
    {
        while (active)
        {
            if (delay != 0)
            {
                yield return Delay();
            }
            Act();
            yield return new WaitForSeconds(refreshTime);
        }
    }

    private IEnumerator Delay()
    {
        // A positive delay is waited out once and the waited amount is subtracted, normally
        // leaving 0 so later passes skip the wait; a negative delay is just cleared.
        if (delay > 0)
        {
            float sec = delay;
            yield return new WaitForSeconds(sec);
            delay -= sec;
        }
        else if (delay < 0)
        {
            delay = 0;
        }
    }
}
