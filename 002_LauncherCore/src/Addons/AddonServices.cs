using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

using Microsoft.Extensions.Logging;

using Launcher.Core.Api;
using Launcher.Core.Patching;
using Launcher.Core.Platform;

namespace Launcher.Core.Addons;

/// <summary>
/// Catálogo público de addons.
/// </summary>
public interface IAddonCatalogService
{
    /// <summary>
    /// Featured add-ons and categories for the front page of the catalogue.
    /// </summary>
    Task<AddonHighlightsResult> GetHighlightsAsync(CancellationToken cancellationToken = default);

    Task<AddonDetailResult> GetDetailAsync(string slug, CancellationToken cancellationToken = default);
}

/// <summary>
/// Instala un addon en la carpeta del juego del jugador.
/// </summary>
public interface IAddonInstaller
{
    /// <param name="gameDirectory">Carpeta raíz del juego: el addon se deposita en su <c>Interface\AddOns</c>.</param>
    /// <param name="slug">El addon: da nombre a los temporales y a su entrada en el índice.</param>
    Task<AddonInstallResult> InstallAsync(AddonDownloadDto download, string slug, string gameDirectory,
        IProgress<double>? progress = null, CancellationToken cancellationToken = default);
}

/// <summary>
/// Addons ya instalados por el launcher, un índice por juego
/// (<c>installed-addons\&lt;hash&gt;.json</c> en los datos de usuario).
/// Una entrada por slug: instalar encima sustituye la lista de carpetas.
/// </summary>
public interface IInstalledAddons
{
    /// <summary>Lo instalado por el launcher que todavía está en disco, ordenado por nombre.</summary>
    IReadOnlyList<InstalledAddon> List(string gameDirectory);

    /// <summary>La entrada del addon dado, si lo hay.</summary>
    InstalledAddon? Find(string gameDirectory, string slug);

    void Record(string gameDirectory, InstalledAddon addon);

    /// <summary>
    /// Borra del juego las carpetas que solo necesitaba <paramref name="slug"/> y quita su
    /// entrada. Las que comparte con otro addon instalado por el mismo launcher se quedan.
    /// </summary>
    AddonUninstallResult Uninstall(string gameDirectory, string slug);
}

public sealed partial class InstalledAddons : IInstalledAddons
{
    private readonly LauncherPaths _paths;
    private readonly ILogger<InstalledAddons> _logger;
    /// <summary>
    /// The lock serialises Record and Uninstall on this instance. List and Find read the index
    /// without taking it.
    /// </summary>
    private readonly Lock _lock = new();

    public InstalledAddons(LauncherPaths paths, ILogger<InstalledAddons> logger)
    {
        _paths = paths;
        _logger = logger;
    }

    public IReadOnlyList<InstalledAddon> List(string gameDirectory)
    {
        string addOns = AddonInstaller.AddOnsDirectory(gameDirectory);
        // An entry is hidden once none of its folders exists on disk, but it stays in the index
        // file.
        return Load(gameDirectory)
            .Where(addon => addon.Folders.Any(folder
                => TryResolve(addOns, folder, out string full) && Directory.Exists(full)))
            .OrderBy(addon => addon.Name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Slugs are compared ordinally and with case, unlike folder names.
    /// </summary>
    public InstalledAddon? Find(string gameDirectory, string slug)
        => List(gameDirectory).FirstOrDefault(addon => addon.Slug == slug);

    public void Record(string gameDirectory, InstalledAddon addon)
    {
        using (_lock.EnterScope())
        {
            var entries = Load(gameDirectory);

            // La instalación anterior queda reemplazada: sus carpetas que este zip no trae
            // más son sobras que se borran aquí.
            InstalledAddon? previous = entries.FirstOrDefault(entry => entry.Slug == addon.Slug);
            entries.RemoveAll(entry => entry.Slug == addon.Slug);
            if (previous is not null)
            {
                // These are the folders that the new version no longer brings. They are deleted
                // unless another entry claims them. The new entry counts as a claimant, so a
                // folder it still lists is kept.
                IEnumerable<string> leftovers = previous.Folders.Except(addon.Folders, StringComparer.OrdinalIgnoreCase);
                DeleteUnclaimed(gameDirectory, leftovers, entries.Append(addon), out List<string> _);
            }

            entries.Add(addon);
            Save(gameDirectory, entries);
        }
    }

    public AddonUninstallResult Uninstall(string gameDirectory, string slug)
    {
        using (_lock.EnterScope())
        {
            var entries = Load(gameDirectory);
            InstalledAddon? addon = entries.FirstOrDefault(entry => entry.Slug == slug);
            if (addon is null)
            {
                // An unknown slug returns an empty result, and the index is not rewritten.
                return new AddonUninstallResult([], []);
            }

            // The entry is removed before DeleteUnclaimed runs, so its own folders do not count as
            // claimed.
            entries.Remove(addon);
            List<string> deleted = DeleteUnclaimed(gameDirectory, addon.Folders, entries, out List<string> failed);
            // Folders that could not be deleted stay recorded under the same slug, so a later
            // uninstall can try again.
            if (failed.Count > 0)
            {
                entries.Add(addon with { Folders = failed });
            }
            Save(gameDirectory, entries);

            LogUninstalled(_logger, slug, deleted.Count);
            return new AddonUninstallResult(deleted, failed);
        }
    }

    /// <summary>
    /// La carpeta que figura en el índice y la ruta donde se toca el disco. Lo que el
    /// índice guarda no se confía: si llevara <c>..</c> o la raíz, leer o borrar la
    /// carpeta estaría metiéndose fuera de <c>AddOns</c>.
    /// </summary>
    internal static bool TryResolve(string addOnsDirectory, string folder, out string path)
    {
        path = string.Empty;
        if (!FolderNames.IsSafe(folder))
        {
            return false;
        }

        // Trailing separators are trimmed, so "...\AddOns\" and "...\AddOns" compare equal.
        string root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(addOnsDirectory));
        string full = Path.TrimEndingDirectorySeparator(Path.GetFullPath(Path.Combine(root, folder)));
        // Equals en vez de StartsWith + directorio: si .. se colara por otra vía,
        // GetFileName(full) ya no coincidiría con la carpeta pedida y no se borraría nada.
        if (string.Equals(full, root, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(Path.GetDirectoryName(full), root, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(Path.GetFileName(full), folder, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        path = full;
        return true;
    }

    /// <summary>
    /// Borra carpetas que nada reclama en el índice. Un enlace se borra sin recorrerlo,
    /// para no llevarse por delante lo que haya al otro lado.
    /// </summary>
    private List<string> DeleteUnclaimed(string gameDirectory, IEnumerable<string> folders,
        IEnumerable<InstalledAddon> others, out List<string> failed)
    {
        var claimed = others.SelectMany(other => other.Folders)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        string addOns = AddonInstaller.AddOnsDirectory(gameDirectory);

        var deleted = new List<string>();
        failed = new List<string>();
        // Claimed folders are skipped. Folders that do not resolve or are already gone are listed
        // in neither deleted nor failed.
        foreach (string folder in folders.Where(folder => !claimed.Contains(folder)))
        {
            if (!TryResolve(addOns, folder, out string path) || !Directory.Exists(path))
            {
                continue;
            }

            try
            {
                // A link is removed without recursing, so its target's contents are kept.
                if (new DirectoryInfo(path).LinkTarget is not null)
                {
                    Directory.Delete(path);
                }
                else
                {
                    Directory.Delete(path, true);
                }

                deleted.Add(folder);
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                LogDeleteFailed(_logger, path, exception);
                failed.Add(folder);
            }
        }

        return deleted;
    }

    /// <summary>El índice es por juego.</summary>
    private string FileFor(string gameDirectory)
    {
        // The key is the first 16 hex characters (64 bits) of the SHA-256 of the full path in
        // uppercase. Relative paths and paths that differ only in case therefore share one index.
        string key = Convert.ToHexStringLower(
            SHA256.HashData(
                Encoding.UTF8.GetBytes(
                    Path.GetFullPath(gameDirectory).ToUpperInvariant())))[..16];
        return Path.Combine(_paths.InstalledAddonsDirectory, key + ".json");
    }

    private List<InstalledAddon> Load(string gameDirectory)
    {
        string file = FileFor(gameDirectory);
        try
        {
            // A missing file, an unreadable file or invalid JSON all load as an empty list. The
            // next Save then replaces the file with only the new entries.
            if (File.Exists(file))
            {
                using FileStream stream = File.OpenRead(file);
                return JsonSerializer.Deserialize(stream,
                        InstalledAddonsJsonContext.Default.ListInstalledAddon)
                    ?? [];
            }
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException
            or JsonException)
        {
            LogLoadFailed(_logger, exception);
        }

        return [];
    }

    /// <summary>
    /// Atómico: JSON nuevo sobre <c>*.tmp</c> y luego <c>File.Move(..., true)</c>.
    /// </summary>
    private void Save(string gameDirectory, List<InstalledAddon> entries)
    {
        string file = FileFor(gameDirectory);
        try
        {
            Directory.CreateDirectory(_paths.InstalledAddonsDirectory);
            // The temporary file sits next to the index, so the move is a rename inside one
            // directory.
            string staging = file + ".tmp";
            File.WriteAllText(staging, JsonSerializer.Serialize(entries,
                InstalledAddonsJsonContext.Default.ListInstalledAddon));
            File.Move(staging, file, true);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // Addon instalado de todas formas; solo no se recordará aquí.
            LogSaveFailed(_logger, exception);
        }
    }

    [LoggerMessage(Level = LogLevel.Information, Message = "Addon {Slug} desinstalado ({Count} carpetas borradas)")]
    private static partial void LogUninstalled(ILogger logger, string slug, int count);

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo borrar la carpeta del addon {Path}")]
    private static partial void LogDeleteFailed(ILogger logger, string path, Exception exception);

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo leer la lista de addons instalados")]
    private static partial void LogLoadFailed(ILogger logger, Exception exception);

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo guardar la lista de addons instalados")]
    private static partial void LogSaveFailed(ILogger logger, Exception exception);
}
