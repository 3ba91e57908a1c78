/*
 * Compares version strings using only major, minor and patch, after removing leading v characters
 * and any "-" or "+" suffix.
 */
namespace Launcher.Core.Platform;

/// Comparación semántica relajada: solo mayor.menor.patch.
public static class VersionComparer
{
    /// <summary>
    /// Returns false if either string fails to parse, so input that cannot be parsed never counts
    /// as older.
    /// </summary>
    public static bool IsOlderThan(string current, string minimum) =>
        TryParse(current, out var currentVersion) && TryParse(minimum, out var minimumVersion)
        && currentVersion < minimumVersion;

    public static bool TryParse(string value, out Version version)
    {
        version = new(0, 0);
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        // For example, " v1.4.2-beta+7" becomes "1.4.2".
        var core = value.Trim().TrimStart('v', 'V').Split(['-', '+'])[0];
        if (!Version.TryParse(core, out var parsed))
        {
            return false;
        }

        // A missing patch (Build is -1) becomes 0, so "1.4" equals "1.4.0". The revision is
        // dropped.
        version = new(parsed.Major, parsed.Minor, Math.Max(parsed.Build, 0));
        return true;
    }
}
