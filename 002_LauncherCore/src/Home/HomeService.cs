using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Home;

/// <summary>
/// Obtiene la portada del backend y guarda una copia local. Si el backend no responde, enseña la última
/// copia guardada en el mismo idioma; no falla todo por un bloque inválido.
/// </summary>
public sealed partial class HomeService : IHomeService
{
    /// <summary>
    /// Every refresh interval from the backend is raised to at least this value in ToResult, so a
    /// RefreshSeconds of 0 or 5 still waits 30 seconds.
    /// </summary>
    public static readonly TimeSpan MinimumRefreshInterval = TimeSpan.FromSeconds(30);

    private readonly ILauncherApiClient _api;
    private readonly ILanguageProvider _languageProvider;
    private readonly LauncherPaths _paths;
    private readonly ILogger<HomeService> _logger;

    /// <summary>
    /// Filled after the first successful fetch; while null or in another language, each call reads
    /// the disk cache again to get an ETag and a fallback.
    /// </summary>
    private CachedHome? _memory;

    public HomeService(
        ILauncherApiClient api,
        ILanguageProvider languageProvider,
        LauncherPaths paths,
        ILogger<HomeService> logger)
    {
        _api = api;
        _languageProvider = languageProvider;
        _paths = paths;
        _logger = logger;
    }

    public async Task<HomeResult> GetAsync(CancellationToken cancellationToken = default)
    {
        var cached = _memory?.Language == _languageProvider.Language
            ? _memory
            : await ReadCacheAsync(cancellationToken).ConfigureAwait(false);

        bool changed;
        try
        {
            // Sending the cached ETag lets the backend answer NotModified instead of the full home
            // page.
            var response = await _api.GetHomeAsync(cached?.ETag, cancellationToken).ConfigureAwait(false);

            if (response.NotModified)
            {
                // A NotModified answer with nothing cached cannot be shown, so it is turned into
                // an API error, which the catch below rethrows because cached is null.
                if (cached is null)
                {
                    throw new ApiException(ApiErrorKind.InvalidResponse, "Caché coherente ausente");
                }

                // A NotModified answer counts as live data, not as a cache fallback, and never as
                // a change.
                return ToResult(cached.Home, isFromCache: false, changed: false);
            }

            // A changed ETag alone is enough to report a change, even when the content compares
            // equal.
            changed = cached is null
                || cached.ETag != response.ETag
                || !cached.Home.Equals(response.Value);

            var fresh = new CachedHome(_languageProvider.Language, response.ETag, response.Value!);
            // Memory is updated before the disk write, so a failed write still leaves the fresh
            // copy for the next call.
            _memory = fresh;
            await WriteCacheAsync(fresh, cancellationToken).ConfigureAwait(false);
            return ToResult(response.Value!, isFromCache: false, changed);
        }
        catch (ApiException)
        {
            // Only API errors fall back to the cache; cancellation and other exceptions propagate
            // as they are.
            if (cached is not null)
            {
                return ToResult(cached.Home, isFromCache: true, changed: false);
            }

            throw;
        }
    }

    /// <summary>
    /// Convierte la portada del backend. El <c>type</c> llega como texto; uno desconocido se omite
    /// porque no hay por qué adivinarlo, y la lista de bloques queda en su orden de red.
    /// </summary>
    public static IReadOnlyList<HomeSection> Parse(HomeDto home)
    {
        var json = LauncherJsonContext.Default;
        var sections = new List<HomeSection>();
        foreach (var item in home.Sections)
        {
            // Unknown or empty types are skipped, so new backend section kinds do not break older
            // launchers.
            if (!TryParseKind(item.Type, out var kind))
            {
                continue;
            }

            try
            {
                // Kinds without a list of items fall to the last arm and take only the plain text
                // and link fields.
                sections.Add(kind switch
                {
                    HomeSectionKind.Hero or HomeSectionKind.News or HomeSectionKind.Updates =>
                        Section(item, kind) with
                        {
                            News = Items(item, json.ListNewsItemDto),
                        },
                    HomeSectionKind.Announcements or HomeSectionKind.Events =>
                        Section(item, kind) with
                        {
                            Announcements = Items(item, json.ListAnnouncementDto),
                        },
                    HomeSectionKind.Addons =>
                        Section(item, kind) with { Addons = Items(item, json.ListAddonDto) },
                    HomeSectionKind.Shortcuts =>
                        Section(item, kind) with { Shortcuts = Items(item, json.ListShortcutDto) },
                    _ => Section(item, kind) with
                    {
                        Body = item.Body,
                        ImageUrl = item.ImageUrl,
                        Url = item.Url,
                        ButtonLabel = item.ButtonLabel,
                    },
                });
            }
            catch (JsonException)
            {
                // Un bloque de un tipo conocido pero con los ítems mal formados no derriba la portada.
            }
        }

        // Sections keep their order from the network, minus skipped or malformed ones; an empty
        // list is possible.
        return sections;
    }

    private static bool TryParseKind(string? type, out HomeSectionKind kind)
    {
        kind = HomeSectionKind.Hero;
        // Enum.TryParse también aceptaría cifras como "2" y las tomaría por el valor numérico.
        if (string.IsNullOrEmpty(type) || type.Any(char.IsDigit)
            || !Enum.TryParse(type, ignoreCase: true, out kind))
        {
            return false;
        }

        // Enum.TryParse also accepts comma lists such as "Hero,News", whose combined value may not
        // be a defined member; this check rejects those.
        return Enum.IsDefined(kind);
    }

    private static HomeSection Section(HomeSectionDto dto, HomeSectionKind kind) => new(
        dto.Id, kind, dto.Title, dto.Subtitle,
        [], [], [], [], null, null, null, null);

    /// <summary>
    /// A missing, null or non-array Items value gives an empty list; only a malformed array throws
    /// JsonException.
    /// </summary>
    private static List<T> Items<T>(HomeSectionDto dto, JsonTypeInfo<List<T>> typeInfo) =>
        dto.Items is { ValueKind: JsonValueKind.Array } raw
            ? JsonSerializer.Deserialize(raw, typeInfo) ?? []
            : [];

    private static HomeResult ToResult(HomeDto home, bool isFromCache, bool changed)
    {
        var interval = TimeSpan.FromSeconds(home.RefreshSeconds);
        if (interval < MinimumRefreshInterval)
        {
            interval = MinimumRefreshInterval;
        }

        return new HomeResult(
            Parse(home), interval, home.SupportUrl, isFromCache, changed);
    }

    private async Task<CachedHome?> ReadCacheAsync(CancellationToken cancellationToken)
    {
        if (!File.Exists(_paths.HomeCacheFile))
        {
            return null;
        }

        try
        {
            // Reads and writes go through the same HomeCacheJsonContext, so the file layout
            // follows CachedHome.
            await using var stream = File.OpenRead(_paths.HomeCacheFile);
            var cached = await JsonSerializer.DeserializeAsync(
                stream, HomeCacheJsonContext.Default.CachedHome, cancellationToken).ConfigureAwait(false);

            // Una copia de otro idioma, o corrupta a medias, no se enseña: el backend responde
            // en el idioma que se le pide y mezclar copias confunde al usuario.
            return cached is not null && cached.Language == _languageProvider.Language ? cached : null;
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            LogCacheError(_logger, ex);
            return null;
        }
    }

    private async Task WriteCacheAsync(CachedHome cached, CancellationToken cancellationToken)
    {
        try
        {
            // The directory may not exist on first run; CreateDirectory does nothing if it already
            // exists.
            Directory.CreateDirectory(_paths.CacheDirectory);

            var temporaryFile = _paths.HomeCacheFile + ".tmp";
            // The stream is closed before the move; on Windows an open file cannot be renamed.
            await using (var stream = File.Create(temporaryFile))
            {
                await JsonSerializer.SerializeAsync(
                        stream, cached, HomeCacheJsonContext.Default.CachedHome, cancellationToken)
                    .ConfigureAwait(false);
            }

            // Replacing the file in one move means readers see either the old copy or the whole
            // new one, never a partial write.
            File.Move(temporaryFile, _paths.HomeCacheFile, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            LogCacheError(_logger, ex);
        }
    }

    [LoggerMessage(Level = LogLevel.Warning, Message = "Error en la caché local de la portada")]
    private static partial void LogCacheError(ILogger logger, Exception exception);
}
