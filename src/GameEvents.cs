using System;

/// <summary>
/// Static game hooks that GameManager listens to.
/// </summary>
public static class GameEvents
{
    public static Action OnWinLevel;

    public static Action<int> OnAddMoney;

    public static Action OnClearPrefs;
}
