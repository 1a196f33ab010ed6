/// <summary>
/// Which number a CounterUpdater shows.
/// </summary>
public enum CounterType
{
    Score,
    Crystals,
    Xp
}
