using System;

/// <summary>
/// Refresh modes a passive ability supports, for TargetRefresh. Values match
/// PassiveAbility.RefreshType where the names match (Timer is TimedDelay).
/// </summary>
[Flags]
public enum RefreshMask
{
    Update = 2,
    FixedUpdate = 4,
    Timer = 8,

    Updates = Update | FixedUpdate,
    UpdateOrTimer = Update | Timer,
    All = Update | FixedUpdate | Timer
}
