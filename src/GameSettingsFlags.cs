using System;

/// <summary>
/// The game's settings flags: cheat panel, ads and cross-promotion. All off by default.
/// </summary>
public static class GameSettingsFlags
{
    public static bool cheats = false;

    public static bool Ads = false;

    public static bool Crosspromo = false;

    public static string crosspromoJson = string.Empty;

    public static Action<bool> OnResetCrosspromo;
}
