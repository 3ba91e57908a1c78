/*
 * Decides whether one string can be used as a folder name, rejecting names that Windows refuses on
 * any operating system. Reserved device names are checked as well.
 */
namespace Launcher.Core.Platform;

internal static class FolderNames
{
    private static readonly char[] WindowsInvalid = ['<', '>', ':', '"', '/', '\\', '|', '?', '*'];

    /// <summary>
    /// CON, PRN, AUX, NUL and COM1–COM9 and LPT1–LPT9, matched case-insensitively. COM0 and LPT0
    /// are not in the set.
    /// </summary>
    private static readonly HashSet<string> Reserved = new(
        [
            "CON", "PRN", "AUX", "NUL",
            .. Enumerable.Range(1, 9).SelectMany(number => new[] { "COM" + number, "LPT" + number }),
        ],
        StringComparer.OrdinalIgnoreCase);

    public static bool IsSafe(string name) =>
        !string.IsNullOrWhiteSpace(name)
        && name is not ("." or "..")
        && !name.EndsWith('.')
        && !name.EndsWith(' ')
        && !name.Any(character => character < ' ' || WindowsInvalid.Contains(character)) // < ' ': control
        && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 // NUL y demás, también en Linux/macOS
        && !IsReservedOnWindows(name);

    public static bool IsReservedOnWindows(string name)
    {
        var dot = name.IndexOf('.', StringComparison.Ordinal);
        // Only the text before the first dot counts, with trailing spaces removed, so "con.txt"
        // and "LPT1 .log" both count as reserved.
        var baseName = (dot < 0 ? name : name[..dot]).TrimEnd(' ');
        return Reserved.Contains(baseName);
    }
}
