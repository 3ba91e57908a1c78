/*
 * Builds every launcher file and folder path from one root by combining strings. Nothing here
 * creates or checks directories. The parameterless constructor puts the root under the local
 * application data folder, and the other constructor accepts any root.
 */
namespace Launcher.Core.Platform;

/// Rutas del launcher bajo <c>%LOCALAPPDATA%</c>.
public sealed class LauncherPaths
{
    public LauncherPaths() : this(Path.Combine(LocalApplicationData, "NorneTia", "Launcher"))
    {
    }

    /// <summary>
    /// DoNotVerify returns the path even if that folder does not exist yet, so building paths never
    /// needs the directory to be present.
    /// </summary>
    public static string LocalApplicationData =>
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);

    public LauncherPaths(string root) => Root = root;

    public string Root { get; }

    /// <summary>
    /// Every cache path is derived from Root, so a different root moves the image, manifest, addon,
    /// language and hash caches along with it.
    /// </summary>
    public string CacheDirectory => Path.Combine(Root, "cache");

    public string ImageCacheDirectory => Path.Combine(CacheDirectory, "images");

    public string LogsDirectory => Path.Combine(Root, "logs");

    /// <summary>
    /// The session and settings files sit directly in Root, outside the cache directory.
    /// </summary>
    public string SessionFile => Path.Combine(Root, "session.bin");

    public string SettingsFile => Path.Combine(Root, "settings.json");

    public string NewsCacheFile => Path.Combine(CacheDirectory, "news.json");

    public string HomeCacheFile => Path.Combine(CacheDirectory, "home.json");

    public string ManifestCacheFile => Path.Combine(CacheDirectory, "manifest.json");

    public string NodesCacheFile => Path.Combine(CacheDirectory, "nodes.json");

    public string GameClientsCacheFile => Path.Combine(CacheDirectory, "game-clients.json");

    /// Manifiesto cacheado por cliente; sin slug cae al fichero único heredado.
    public string ManifestCacheFileFor(string clientSlug) =>
        string.IsNullOrEmpty(clientSlug)
            ? ManifestCacheFile
            : Path.Combine(CacheDirectory, "manifests", $"{clientSlug}.json");

    /// Caché del catálogo de addons destacados.
    public string AddonsCacheDirectory => Path.Combine(CacheDirectory, "addons");

    /// <summary>
    /// This file lives inside AddonsCacheDirectory, so clearing that folder also removes it.
    /// </summary>
    public string AddonHighlightsCacheFile => Path.Combine(AddonsCacheDirectory, "highlights.json");

    /// Packs de idioma descargados.
    public string LanguagesDirectory => Path.Combine(CacheDirectory, "languages");

    /// Addons instalados por el jugador.
    public string InstalledAddonsDirectory => Path.Combine(Root, "addons-installed");

    /// <summary>
    /// The hash entries sit under the cache directory, next to the cached JSON files.
    /// </summary>
    public string HashCacheDirectory => Path.Combine(CacheDirectory, "hashes");
}
