using System.Text.RegularExpressions;
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Launcher.Core.Settings;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Patching;

public sealed partial class GameClientService : IGameClientService
{
    private readonly ILauncherApiClient _api;
    private readonly ISettingsService _settings;
    private readonly LauncherPaths _paths;
    private readonly ILogger<GameClientService> _logger;
    private IReadOnlyList<GameClientDto> _clients = [];

    public GameClientService(
        ILauncherApiClient api,
        ISettingsService settings,
        LauncherPaths paths,
        ILogger<GameClientService> logger)
    {
        _api = api;
        _settings = settings;
        _paths = paths;
        _logger = logger;
    }

    public GameClientDto? Selected { get; private set; }

    public string SelectedInstallDirectory
        => Selected is { } client ? InstallDirectoryFor(client) : _settings.InstallDirectory;

    public async Task<IReadOnlyList<GameClientDto>> GetClientsAsync(CancellationToken cancellationToken = default)
    {
        List<GameClientDto> clients;

        try
        {
            // Clients with an invalid slug are dropped before caching, since the slug is used as a
            // settings key and as a fallback folder name.
            clients = (await _api.GetGameClientsAsync(cancellationToken).ConfigureAwait(false))
                .Where(client => IsValidSlug(client.Slug))
                .ToList();

            // Remembered so the launcher can reopen with the full list it already knows
            // instead of collapsing to the fallback.
            await CacheFile.WriteAsync(
                _paths.GameClientsCacheFile, clients, PatchCacheJsonContext.Default.ListGameClientDto,
                _logger, cancellationToken).ConfigureAwait(false);
        }
        catch (ApiException exception) when (exception.Kind == ApiErrorKind.NotFound)
        {
            // A launcher API without this service answers 404 on a route that requires no
            // authentication: it is the definitive answer, not a temporary outage.
            clients = [GameClientDto.Fallback];
        }
        catch (ApiException exception) when (exception.Kind is not ApiErrorKind.Unauthorized)
        {
            LogClientsUnavailable(_logger, exception.Kind);

            clients = await CacheFile.ReadAsync(
                    _paths.GameClientsCacheFile, PatchCacheJsonContext.Default.ListGameClientDto,
                    _logger, cancellationToken).ConfigureAwait(false)
                ?? [GameClientDto.Fallback];
        }

        _clients = clients;

        PinPrimary(clients);

        // Selection order is the slug saved in settings, then the server default, then the first
        // client; with an empty list Selected becomes null.
        Selected = clients.FirstOrDefault(client => client.Slug == _settings.Current.GameClient)
            ?? clients.FirstOrDefault(client => client.IsDefault)
            ?? clients.FirstOrDefault();

        return clients;
    }

    public void Choose(GameClientDto client)
    {
        Selected = client;

        // Remembered per machine, overriding the server's default; the fallback client
        // is never stored.
        if (!client.IsFallback && _settings.Current.GameClient != client.Slug)
        {
            _settings.Update(current => current.GameClient = client.Slug);
        }
    }

    /// <summary>
    /// One client's folder. Each client keeps its own, separate and remembered: several
    /// clients in one folder share files and corrupt every installation sharing it. The
    /// folder is proposed, never created until there is an installation to put there.
    /// </summary>
    public string InstallDirectoryFor(GameClientDto client)
    {
        if (IsPrimary(client))
        {
            // Existing installations keep their folder through the upgrade.
            return _settings.InstallDirectory;
        }

        // A stored folder is returned as a full path; a missing or blank entry falls back to a
        // folder beside the primary one, which is computed and not saved.
        return _settings.Current.GameClientDirectories.TryGetValue(client.Slug, out var directory)
            && !string.IsNullOrWhiteSpace(directory)
            ? Path.GetFullPath(directory)
            : SiblingDirectory(client);
    }

    /// <summary>
    /// Where a client asks to be installed the first time. The primary service keeps the
    /// default the launcher has always used, so existing installations are never
    /// suggested to move; every other one is proposed next to that folder, under its own
    /// name, instead of sharing it.
    /// </summary>
    public string DefaultInstallDirectoryFor(GameClientDto client)
        => IsPrimary(client) ? _settings.DefaultInstallDirectory : SiblingDirectory(client);

    private string SiblingDirectory(GameClientDto client)
    {
        var primary = _settings.InstallDirectory;
        // Trimming the trailing separator first makes a primary of, say, C:\Games\Main\ yield the
        // parent C:\Games rather than C:\Games\Main itself. A root path has no parent, so the
        // primary itself is used.
        var parent = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(primary)) ?? primary;
        var folder = IsValidFolder(client.Folder) ? client.Folder : client.Slug;
        var directory = Path.Combine(parent, folder);

        // Should the service copy ever point back at the primary one, stay out of the way
        // too: two names are cheaper than a shared files.
        return SamePath(directory, primary) ? Path.Combine(parent, $"{folder} {client.Slug}") : directory;
    }

    public void SaveInstallDirectory(GameClientDto client, string? directory)
    {
        // Blank input clears the setting: for the primary it resets InstallDirectory, for others
        // it removes the entry so the sibling folder applies again.
        var normalized = string.IsNullOrWhiteSpace(directory) ? null : Path.GetFullPath(directory.Trim());

        _settings.Update(current =>
        {
            if (IsPrimary(client))
            {
                current.InstallDirectory = normalized;
            }
            else if (normalized is null)
            {
                current.GameClientDirectories.Remove(client.Slug);
            }
            else
            {
                current.GameClientDirectories[client.Slug] = normalized;
            }
        });
    }

    /// <summary>
    /// Remembers the folder a client ends up using, but only where it has none of its
    /// own yet. An existing installation in the primary folder must not be moved behind
    /// its owner's back when another client is installed elsewhere.
    /// </summary>
    public void KeepInstallDirectory(GameClientDto client, string directory)
    {
        // Primary clients always use InstallDirectory, so nothing is recorded for them here.
        if (IsPrimary(client)
            || (_settings.Current.GameClientDirectories.TryGetValue(client.Slug, out var known)
                && !string.IsNullOrWhiteSpace(known)))
        {
            return;
        }

        var normalized = Path.GetFullPath(directory);

        _settings.Update(current => current.GameClientDirectories[client.Slug] = normalized);
    }

    /// <summary>
    /// The client, other than the given one, that uses a folder, if any.
    /// </summary>
    public GameClientDto? ClientUsing(string directory, GameClientDto except)
        => _clients.FirstOrDefault(client =>
            client.Slug != except.Slug && SamePath(InstallDirectoryFor(client), directory));

    internal static bool IsValidSlug(string slug)
        => !string.IsNullOrEmpty(slug) && slug.Length <= 64 && SlugPattern().IsMatch(slug);

    internal static bool IsValidFolder(string folder)
        => !string.IsNullOrWhiteSpace(folder)
        && folder.Length <= 100
        && folder == folder.Trim()
        && FolderNames.IsSafe(folder);

    internal static bool SamePath(string first, string second)
        => string.Equals(
            Path.TrimEndingDirectorySeparator(Path.GetFullPath(first)),
            Path.TrimEndingDirectorySeparator(Path.GetFullPath(second)),
            OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);

    /// <summary>
    /// The fallback client counts as primary so that, when the list cannot be loaded, the existing
    /// installation folder is still the one used.
    /// </summary>
    private static bool IsPrimary(GameClientDto client) => client.IsFallback || client.Legacy;

    private void PinPrimary(List<GameClientDto> clients)
    {
        // Only a legacy client from the server is pinned, never the fallback. Settings are written
        // only when the stored slug differs, so repeated loads cost no write.
        var primary = clients.FirstOrDefault(client => client.Legacy && !client.IsFallback);

        if (primary is null || _settings.Current.PrimaryGameClient == primary.Slug)
        {
            return;
        }

        _settings.Update(current =>
        {
            current.PrimaryGameClient = primary.Slug;

            // A locale stored before there was a slug to remember it by can still be
            // told apart: it belongs to the primary service and to no other.
            if (!current.GameLocales.ContainsKey(primary.Slug) && current.GameLocales.Remove(string.Empty, out var legacy))
            {
                current.GameLocales[primary.Slug] = legacy;
            }
        });
    }

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo cargar la lista de clientes del juego ({Kind}); se usa la última conocida")]
    private static partial void LogClientsUnavailable(ILogger logger, ApiErrorKind kind);

    [GeneratedRegex("^[a-z0-9]+(?:-[a-z0-9]+)*$")]
    private static partial Regex SlugPattern();
}
