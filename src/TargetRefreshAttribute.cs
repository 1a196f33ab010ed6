/*
 * Per-class refresh defaults that PassiveAbility applies when an instance's refresh type is unset;
 * subclasses inherit them.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class TargetRefreshAttribute : Attribute
{
    public RefreshMask refreshType;
    public PassiveAbility.RefreshType preferredRefresh;
    public float refreshTime;
    public float refreshMin;
    public float refreshMax;
}
