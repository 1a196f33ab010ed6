using System;

/// <summary>
/// Pairs a stat ability with the bar of one HUD layout; InterfaceChanger points the ability at it.
/// </summary>
[Serializable]
public class BarAbility
{
    public StatBar bar;
    public StatAbility ability;
}
