namespace Launcher.Core.Settings;

/// <summary>
/// The game's defaults (<c>Game</c> section).
/// </summary>
public sealed class GameOptions
{
    /// <summary>
    /// Where the game installs unless the user picks another folder; environment variables such as
    /// <c>%LOCALAPPDATA%</c> are expanded.
    /// </summary>
    public string DefaultInstallDir { get; set; } = string.Empty;
}
