/*
 * Checks and resolves manifest file paths. A path passes only if it is relative, uses forward
 * slashes, fits the length limit and has no drive prefix, reserved or control characters, or
 * empty, dot or trailing-dot or trailing-space segments. Resolution then checks that the combined
 * full path still lies under the install folder, and download URLs are built by escaping each
 * segment.
 */
using Launcher.Core.Api;

namespace Launcher.Core.Patching;

public static class ManifestPath
{
    public const int MaxLength = 240;
    private static readonly char[] Reserved = ['<', '>', ':', '"', '|', '?', '*'];

    public static bool TryResolve(string installDirectory, string relativePath, out string fullPath)
    {
        fullPath = string.Empty;
        if (!IsSafeRelative(relativePath))
        {
            return false;
        }

        var root = Path.GetFullPath(installDirectory);
        var combined = Path.GetFullPath(Path.Combine(root, relativePath.Replace('/', Path.DirectorySeparatorChar)));
        var rootWithSeparator = Path.EndsInDirectorySeparator(root) ? root : root + Path.DirectorySeparatorChar;
        // Adding the separator stops a sibling folder such as C:\Game2 from matching the root
        // C:\Game; the comparison ignores case.
        if (!combined.StartsWith(rootWithSeparator, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        fullPath = combined;
        return true;
    }

    public static bool IsSafeRelative(string? path)
    {
        if (string.IsNullOrEmpty(path) || path.Length > MaxLength || path.Contains('\\') || path.StartsWith('/'))
        {
            return false;
        }
        if (path.Length >= 2 && char.IsAsciiLetter(path[0]) && path[1] == ':')
        {
            return false;
        }
        if (path.Any(character => char.IsControl(character) || Reserved.Contains(character)))
        {
            return false;
        }
        // For example, a/b.txt passes, while a//b, ../x and dir./f fail.
        return path.Split('/').All(segment => segment.Length > 0 && segment != "." && segment != ".." && !segment.EndsWith('.') && !segment.EndsWith(' '));
    }

    /// <summary>Yields the path of the executable file in the manifest.</summary>
    public static string ExecutablePath(GameManifestDto manifest) =>
        manifest.Files.FirstOrDefault(file => string.Equals(file.Path, manifest.Executable, StringComparison.Ordinal))?.Path
        ?? manifest.Files.FirstOrDefault(file => string.Equals(file.Path, manifest.Executable, StringComparison.OrdinalIgnoreCase))?.Path
        ?? manifest.Executable;

    public static Uri BuildFileUrl(Uri nodeBaseUrl, string filesPath, string relativePath)
    {
        var segments = filesPath.Split('/', StringSplitOptions.RemoveEmptyEntries)
            .Concat(relativePath.Split('/'))
            .Select(Uri.EscapeDataString);
        // A base without a trailing slash gets one so its last segment is kept; a base path /n
        // with files path files and relative path a b.txt ends in /n/files/a%20b.txt.
        return new Uri(nodeBaseUrl.AbsoluteUri.EndsWith('/') ? nodeBaseUrl : new Uri(nodeBaseUrl.AbsoluteUri + "/"), string.Join('/', segments));
    }
}
