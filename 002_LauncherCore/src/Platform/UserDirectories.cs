/*
 * Finds the user's Downloads folder. On Linux it first reads user-dirs.dirs from the XDG config
 * directory and uses its download entry. In every other case, and when that lookup gives nothing,
 * it falls back to Downloads under the user profile. Parsing receives the file content as a string
 * and does not read the file itself.
 */
namespace Launcher.Core.Platform;

/// Carpetas de usuario del sistema, incluidas las personalizadas de Linux.
public static class UserDirectories
{
    private const string DownloadKey = "XDG_DOWNLOAD_DIR";

    public static string Downloads()
    {
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        if (OperatingSystem.IsLinux())
        {
            var userDirs = ReadXdgUserDirsFile();
            if (userDirs is not null && ParseXdgUserDir(userDirs, DownloadKey, home) is { } directory)
            {
                return directory;
            }
        }

        return Path.Combine(home, "Downloads");
    }

    /// Lee una entrada de user-dirs.dirs. Admite rutas relativas a $HOME o absolutas;
    /// una entrada que apunta al propio HOME se descarta.
    internal static string ParseXdgUserDir(string content, string key, string home)
    {
        foreach (var line in content.Split('\n'))
        {
            var assignment = line.Trim();
            // Only the first line that starts with the key is used. Every branch below returns, so
            // any later duplicate lines are ignored.
            if (!assignment.StartsWith(key + "=", StringComparison.Ordinal))
            {
                continue;
            }

            // Removes the key, the equals sign and the surrounding double quotes. For example,
            // XDG_DOWNLOAD_DIR="$HOME/Descargas" gives $HOME/Descargas.
            var value = assignment[(key.Length + 1)..].Trim('"');
            string candidate;
            if (value == "$HOME" || value.StartsWith("$HOME/", StringComparison.Ordinal))
            {
                // Only the leading $HOME is replaced. With home /home/u, "$HOME/Descargas" becomes
                // "/home/u/Descargas", and a bare "$HOME" becomes home itself.
                candidate = home + value["$HOME".Length..];
            }
            else if (value.StartsWith('/'))
            {
                candidate = value;
            }
            else
            {
                return null; // relativo: no admitido
            }

            // GetFullPath ya normaliza separadores y componentes '..'.
            candidate = Path.TrimEndingDirectorySeparator(Path.GetFullPath(candidate));
            // Both sides go through GetFullPath and lose any trailing separator, so "$HOME/" and
            // "$HOME/." still equal home and give null.
            return candidate == Path.TrimEndingDirectorySeparator(Path.GetFullPath(home)) ? null : candidate;
        }

        return null;
    }

    private static string ReadXdgUserDirsFile()
    {
        var configDirectory = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // A relative XDG_CONFIG_HOME is treated like an unset one and falls back to .config in the
        // profile.
        if (string.IsNullOrEmpty(configDirectory) || !Path.IsPathRooted(configDirectory))
        {
            configDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config");
        }

        try
        {
            var file = Path.Combine(configDirectory, "user-dirs.dirs");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // A read failure gives null, so Downloads falls back to the profile folder and does
            // not throw.
            return null;
        }
    }
}
