using System.IO.Compression;

using Microsoft.Extensions.Logging;

using Launcher.Core.Api;
using Launcher.Core.Patching;
using Launcher.Core.Platform;
using Launcher.Core.Security;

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
/// A thin mapping over the API client. Errors thrown by the client reach the caller unchanged.
/// </summary>
public sealed class AddonCatalogService : IAddonCatalogService
{
    private readonly ILauncherApiClient _api;

    public AddonCatalogService(ILauncherApiClient api)
    {
        _api = api;
    }

    public async Task<AddonHighlightsResult> GetHighlightsAsync(CancellationToken cancellationToken = default)
    {
        AddonHighlightsDto dto = await _api.GetAddonHighlightsAsync(cancellationToken).ConfigureAwait(false);
        return new AddonHighlightsResult(dto.Featured, dto.Categories);
    }

    public async Task<AddonDetailResult> GetDetailAsync(string slug, CancellationToken cancellationToken = default)
    {
        AddonDto dto = await _api.GetAddonAsync(slug, cancellationToken).ConfigureAwait(false);
        // Related holds only the incompatible_with targets that are AddonDetailDto. Targets of any
        // other type are dropped.
        return new AddonDetailResult(dto,
            Related: dto.incompatible_with.Select(r => r.target).OfType<AddonDetailDto>().ToList());
    }
}

/// <summary>
/// Instala los addons en la carpeta del juego del jugador.
///
/// Un addon es un zip. Se desempaqueta a un temporal, descartando las entradas cuyas
/// rutas salen de él, y desde ahí se mueve a <c>Interface\AddOns</c>.
/// </summary>
public sealed partial class AddonInstaller : IAddonInstaller
{
    private readonly HttpClient _httpClient;
    private readonly IInstalledAddons _installed;
    private readonly LauncherPaths _paths;
    private readonly ILogger<AddonInstaller> _logger;

    public AddonInstaller(HttpClient httpClient, IInstalledAddons installed, LauncherPaths paths,
        ILogger<AddonInstaller> logger)
    {
        _httpClient = httpClient;
        _installed = installed;
        _paths = paths;
        _logger = logger;
    }

    /// <summary>
    /// La carpeta donde busca y deposita addons el propio juego: su <c>Interface\AddOns</c>.
    /// </summary>
    public static string AddOnsDirectory(string gameDirectory)
        => Path.Combine(gameDirectory, PatchPaths.AddOnsPath);

    public async Task<AddonInstallResult> InstallAsync(AddonDownloadDto download, string slug, string gameDirectory,
        IProgress<double>? progress = null, CancellationToken cancellationToken = default)
    {
        // External downloads are never fetched: the URL goes back to the caller to open in a
        // browser. An External kind with no URL falls through to the zip check below and fails
        // there as InvalidManifest.
        if (download.Kind == AddonDownloadKind.External && download.Url is not null)
        {
            LauncherDiagnostics.Breadcrumb("addons", "Abriendo descarga externa", ("slug", slug));
            return new AddonInstallResult(AddonInstallOutcome.OpenInBrowser, Warnings: [], Url: download.Url);
        }

        // Only a zip download with a URL can be installed. The format check ignores case, so "ZIP"
        // is accepted.
        if (download.Url is null || !string.Equals(download.DownloadFormat, "zip", StringComparison.OrdinalIgnoreCase))
        {
            throw new PatchException(PatchErrorKind.InvalidManifest);
        }

        LauncherDiagnostics.Breadcrumb("addons", "Descargando addon",
            ("slug", slug), ("input_type", download.InputType));

        // The slug goes through PatchPaths.ForMachine and each name gets a fresh GUID, so two
        // installs of the same add-on running at once never share temporaries.
        string zip = Path.Combine(_paths.DownloadsDirectory,
            $"addon-{PatchPaths.ForMachine(slug)}-{Guid.NewGuid():N}.zip");
        string staging = Path.Combine(_paths.DownloadsDirectory,
            $"addon-{PatchPaths.ForMachine(slug)}-{Guid.NewGuid():N}");
        // The finally block removes both temporaries on success, on failure and on cancellation.
        try
        {
            await DownloadAsync(download.Url, zip, progress, cancellationToken).ConfigureAwait(false);
            // The checksum is checked before the target, so a corrupt download fails as
            // HashMismatch whatever folder was chosen.
            ExpectChecksum(zip, download.Sha256);

            string addOns = AddOnsDirectory(gameDirectory);
            // The target is checked only after the download. A rejected target still costs the
            // download, but nothing reaches the game folder.
            if (!LooksLikeWowDirectory(gameDirectory))
            {
                // Sin una instalación reconocida del juego no hay dónde depositar el addon.
                throw new AddonTargetUnknownException();
            }

            // Extract writes only into staging. Apart from creating AddOns, the game folder is
            // untouched until Move.
            List<string> folders = Extract(zip, staging, addOns);
            // An archive that yields no add-on folders is rejected before anything is moved into
            // AddOns.
            if (folders.Count == 0)
            {
                throw new PatchException(PatchErrorKind.InvalidManifest);
            }

            // Move runs before Record, so the index only lists folders that are already in place.
            // If Move throws, no entry is written.
            Move(staging, addOns);
            _installed.Record(gameDirectory, new InstalledAddon(slug, download.DisplayName ?? slug,
                download.VersionLabel ?? string.Empty, DateTimeOffset.UtcNow, folders));

            // Folders that are not TOC-versioned come back as warnings. The outcome is still
            // Installed.
            var warnings = folders.Where(f => !WellKnownFolders.IsTocVersioned(f)).ToList();
            return new AddonInstallResult(AddonInstallOutcome.Installed, warnings);
        }
        finally
        {
            TryDelete(zip);
            TryDelete(staging);
        }
    }

    /// <summary>
    /// Un fichero corrupto o cambiado no llega a desempaquetarse: el hash viene en el
    /// catálogo y se comprueba antes.
    /// </summary>
    private void ExpectChecksum(string zip, string? expected)
    {
        // When the catalogue gives no hash, verification is skipped entirely.
        if (string.IsNullOrWhiteSpace(expected))
        {
            return;
        }

        string actual = Convert.ToHexString(FileHasher.ComputeSha256(zip));
        // ToHexString produces uppercase, so the comparison ignores case. Whitespace around the
        // expected value is trimmed.
        if (!string.Equals(actual, expected.Trim(), StringComparison.OrdinalIgnoreCase))
        {
            // The error is captured for diagnostics before it is thrown. The zip is deleted here
            // and again in the caller's finally block.
            LauncherDiagnostics.Capture(new PatchException(PatchErrorKind.HashMismatch, Path.GetFileName(zip)));
            File.Delete(zip);
            throw new PatchException(PatchErrorKind.HashMismatch, Path.GetFileName(zip));
        }
    }

    /// <summary>
    /// Desempaqueta en el temporal. <see cref="GetExtractedPath"/> decide qué entrada se
    /// salta y cuál no.
    /// </summary>
    private static List<string> Extract(string zip, string target, string addOns)
    {
        Directory.CreateDirectory(addOns);
        Directory.CreateDirectory(target);
        // The boundary ends in exactly one separator, so a sibling folder whose name starts with
        // the staging name fails StartsWith. For example, with target C:\t\a the boundary is
        // "C:\t\a\", and C:\t\ab\f is rejected.
        string boundary = Path.GetFullPath(target)
            .TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

        var folders = new List<string>();
        using ZipArchive archive = ZipFile.OpenRead(zip);
        foreach (ZipArchiveEntry entry in archive.Entries)
        {
            // Entries with an empty name are skipped.
            if (entry.FullName.Length == 0)
            {
                continue;
            }

            foreach (string? component in entry.FullName.Split('/', '\\'))
            {
                if (FolderNames.IsSafe(component)
                    && FolderNames.PrefixSegment(component!)["Interface/AddOns/".Length..] is var f
                    && f.Contains('/', StringComparison.Ordinal)
                    && !folders.Contains(f, StringComparer.OrdinalIgnoreCase))
                {
                    folders.Add(f);
                }
            }

            // An entry that would land outside staging is skipped silently. It does not abort the
            // install.
            string? path = GetExtractedPath(target, boundary, entry.FullName);
            if (path is null)
            {
                continue; // entrada que saldría del destino
            }

            if (IsDirectoryEntry(entry.FullName))
            {
                Directory.CreateDirectory(path);
                continue;
            }

            // Parent folders are created here because a zip may list files without separate
            // directory entries.
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            // Overwriting is allowed, so when the archive repeats an entry name the last copy
            // wins.
            entry.ExtractToFile(path, true);
        }

        return folders;
    }

    /// <summary>
    /// Ruta local de una entrada, o null si la entrada debe saltarse por salir del destino.
    /// </summary>
    private static string? GetExtractedPath(string target, string boundary, string entryPath)
    {
        // GetFullPath collapses ".." segments before the boundary check sees the path.
        string path = Path.GetFullPath(Path.Combine(target, FolderNames.PrefixSegment(entryPath)));
        return path.StartsWith(boundary, StringComparison.OrdinalIgnoreCase) ? path : null;
    }

    /// <summary>
    /// Directorios que el zip anuncia solo con el sufijo <c>/</c>.
    /// </summary>
    private static bool IsDirectoryEntry(string entryPath)
        => entryPath.EndsWith('/') || entryPath.EndsWith('\\');

    /// <summary>
    /// El destino solo se acepta si es una instalación del juego que conoce el launcher
    /// y ya tiene su carpeta de addons.
    /// </summary>
    private bool LooksLikeWowDirectory(string gameDirectory)
    {
        // The checks run in order: the launcher must know the folder, the folder must exist, then
        // it must hold AddOns. Each failure logs its own warning and returns false.
        if (!_paths.ContainsWowDirectory(gameDirectory))
        {
            LogSuspiciousDirectory(_logger, gameDirectory);
            return false;
        }

        if (!Directory.Exists(gameDirectory))
        {
            LogMissingDirectory(_logger, gameDirectory);
            return false;
        }

        // La crea el juego: sin ella el destino no es una instalación del juego.
        if (!Directory.Exists(AddOnsDirectory(gameDirectory)))
        {
            LogMissingAddOns(_logger, gameDirectory);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Staging is deleted once its contents have been moved. If this fails, TryDelete in
    /// InstallAsync tries again.
    /// </summary>
    private void Move(string source, string target)
    {
        CopyTree(source, target);
        Directory.Delete(source, true);
    }

    /// <summary>
    /// Mueve sobre la carpeta ya preparada, sin sustituirla entera: solo se reemplazan
    /// las carpetas que trae el zip.
    /// </summary>
    private static void CopyTree(string source, string target)
    {
        Directory.CreateDirectory(target);
        foreach (string file in Directory.GetFiles(source))
        {
            // Top-level files overwrite any file with the same name in the target.
            File.Move(file, Path.Combine(target, Path.GetFileName(file)), true);
        }

        foreach (string directory in Directory.GetDirectories(source))
        {
            string name = Path.GetFileName(directory);
            string destination = Path.Combine(target, name);

            // A folder that already exists under the same name is replaced whole, so files dropped
            // from a new version do not linger. AddOns folders that the zip does not bring are
            // left alone.
            if (Directory.Exists(destination))
            {
                Directory.Delete(destination, true);
            }
            CopyTree(directory, destination);
        }
    }

    /// <summary>
    /// Un tiempo sin recibir ningún dato da por muerta la conexión.
    /// </summary>
    private async Task DownloadAsync(string url, string destination, IProgress<double>? progress,
        CancellationToken cancellationToken)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(destination)!);

        // The watchdog token is linked to the caller's token. It is passed to every await below
        // and rearmed after each received chunk.
        using var stalled = new StalledTransferWatchdog(cancellationToken);
        using HttpRequestMessage request = new(HttpMethod.Get, url);
        // Asking for identity encoding keeps the body uncompressed, so Content-Length counts the
        // bytes that are written to disk.
        request.Headers.AcceptEncoding.ParseAdd("identity");

        using HttpResponseMessage response = await _httpClient.SendAsync(
            request, HttpCompletionOption.ResponseHeadersRead, stalled.Token).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            // Statuses of 500 and above map to Server. Every other non-success status maps to
            // Network.
            throw response.StatusCode >= System.Net.HttpStatusCode.InternalServerError
                ? new PatchException(PatchErrorKind.Server)
                : new PatchException(PatchErrorKind.Network);
        }

        // Progress is reported only when Content-Length is known and positive. For example, 32768
        // bytes copied of 65536 reports 0.5. Without a length, nothing is reported.
        long? total = response.Content.Headers.ContentLength;
        using Stream input = await response.Content.ReadAsStreamAsync(stalled.Token).ConfigureAwait(false);
        await using FileStream output = new(destination, FileMode.Create, FileAccess.Write, FileShare.None, 1 << 16);

        // A 64 KiB buffer, the same size as the file stream's buffer.
        Memory<byte> buffer = new byte[1 << 16];
        long copied = 0;
        while (true)
        {
            int read = await input.ReadAsync(buffer, stalled.Token).ConfigureAwait(false);
            if (read == 0)
            {
                break;
            }

            stalled.Rearm();
            await output.WriteAsync(buffer[..read], stalled.Token).ConfigureAwait(false);
            copied += read;

            if (total is not null && total > 0)
            {
                progress?.Report((double)copied / total.Value);
            }
        }
    }

    /// <summary>
    /// Only IOException is swallowed. Any other exception escapes from the finally block of
    /// InstallAsync.
    /// </summary>
    private static void TryDelete(string path)
    {
        try
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (IOException)
        {
            // temporal que no se pudo borrar; no impide la instalación
        }
    }

    [LoggerMessage(Level = LogLevel.Warning, Message = "Destino del addon fuera del alcance del cliente {Directory}")]
    private static partial void LogSuspiciousDirectory(ILogger logger, string directory);

    [LoggerMessage(Level = LogLevel.Warning, Message = "El destino del addon no existe {Directory}")]
    private static partial void LogMissingDirectory(ILogger logger, string directory);

    [LoggerMessage(Level = LogLevel.Warning, Message = "El destino del addon no es una instalación de WoW {Directory}")]
    private static partial void LogMissingAddOns(ILogger logger, string directory);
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
                IEnumerable<string> sobrantes = previous.Folders.Except(addon.Folders, StringComparer.OrdinalIgnoreCase);
                DeleteUnclaimed(gameDirectory, sobrantes, entries.Append(addon), out List<string> _);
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
            System.Security.Cryptography.SHA256.HashData(
                System.Text.Encoding.UTF8.GetBytes(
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
                return System.Text.Json.JsonSerializer.Deserialize(stream,
                        InstalledAddonsJsonContext.Default.ListInstalledAddon)
                    ?? [];
            }
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException
            or System.Text.Json.JsonException)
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
            File.WriteAllText(staging, System.Text.Json.JsonSerializer.Serialize(entries,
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
