namespace Launcher.Core.Addons;

/// <summary>
/// Record of an installed addon.
/// </summary>
public sealed record InstalledAddon(
    string Slug,
    string Name,
    string Version,
    IReadOnlyList<string> Folders,
    DateTimeOffset InstalledAt);

/// <summary>
/// Result of an uninstall op. Failed holds folders we couldn't remove.
/// </summary>
public sealed record AddonUninstallResult(
    IReadOnlyList<string> Removed,
    IReadOnlyList<string> Failed);
