/// <summary>
/// Kinds of marks on the map and in its legend.
/// </summary>
public enum LegendPointType
{
    Player,
    Home,
    Ally,
    Boss
}
