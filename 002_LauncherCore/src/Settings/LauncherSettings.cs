namespace Launcher.Core.Settings;

/// <summary>
/// What the launcher keeps between runs (<c>settings.json</c>, through SettingsJsonContext).
/// </summary>
public sealed class LauncherSettings
{
    public string? Language { get; set; }

    public string? InstallDirectory { get; set; }

    public string? GameClient { get; set; }

    public string? PrimaryGameClient { get; set; }

    /// <summary>
    /// Client slug to the folder chosen for it.
    /// </summary>
    public Dictionary<string, string> GameClientDirectories { get; set; } = [];

    /// <summary>
    /// Client slug to the game locale chosen for it.
    /// </summary>
    public Dictionary<string, string> GameLocales { get; set; } = [];

    public long? DownloadNodeId { get; set; }

    public bool WelcomeCompleted { get; set; }
}
