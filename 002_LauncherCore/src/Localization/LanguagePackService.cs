/*
 * Builds the list of selectable languages and serves each language's override strings, joining two
 * built-in options with a list published by the launcher API and keeping JSON copies of the list
 * and of each pack in the languages directory. The published list is fetched at most once per
 * instance into _remote; later lookups reuse it. A failed fetch falls back to the cached list
 * file. A pack is downloaded only when its cached UpdatedAt differs from the published one.
 * RefreshAsync compares the last known list with a fresh one and raises LanguagesUpdated with the
 * codes that changed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Text.RegularExpressions;
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Localization;

/// <summary>Catálogo de idiomas con idioma integrado y caché local.</summary>
public sealed partial class LanguagePackService(
    ILauncherApiClient api,
    LauncherPaths paths,
    ILogger<LanguagePackService> logger) : ILanguagePackService
{
    /// <summary>
    /// Sanitize applies both limits. The count cap is taken after invalid entries are dropped, so
    /// up to MaxStrings valid strings survive. Values longer than MaxStringLength are discarded
    /// rather than truncated.
    /// </summary>
    internal const int MaxStrings = 5000;
    internal const int MaxStringLength = 2000;

    /// <summary>
    /// These come first in GetAvailableAsync, so a published entry with the code "es" or "en" never
    /// replaces them or their names.
    /// </summary>
    public static readonly IReadOnlyList<LanguageOption> BuiltIn =
    [
        new LanguageOption("es", "Español", true),
        new LanguageOption("en", "English", true),
    ];

    /// <summary>
    /// Guards only the check-and-replace of _refreshing, so concurrent RefreshAsync callers share
    /// one running task.
    /// </summary>
    private readonly Lock _refreshLock = new();
    private Task<IReadOnlyCollection<string>>? _refreshing;
    /// <summary>
    /// Set only by FetchListAsync after a successful download. While it is null, the list read from
    /// disk is used, and it is not stored here.
    /// </summary>
    private IReadOnlyList<LanguageDto>? _remote;

    public event EventHandler<LanguagesUpdatedEventArgs>? LanguagesUpdated;

    /// <summary>BCP-47 reducido a la forma que admite el flujo de recursos .NET: "es" o "es-ES".</summary>
    public static bool IsValidCode(string? code) => code is not null && CodePattern().IsMatch(code);

    /// <summary>
    /// Appends valid published codes in server order after the built-ins, skipping codes already
    /// present. A blank name falls back to the code. For example, published ("en","Inglés") and
    /// ("fr"," Français ") give es, en/English, fr/Français.
    /// </summary>
    public async Task<IReadOnlyList<LanguageOption>> GetAvailableAsync(CancellationToken cancellationToken = default)
    {
        var remote = await GetRemoteAsync(cancellationToken).ConfigureAwait(false);
        var options = BuiltIn.ToList();
        foreach (var language in remote.Where(language => IsValidCode(language.Code)))
        {
            if (options.FindIndex(option => option.Code == language.Code) < 0)
            {
                options.Add(new LanguageOption(
                    language.Code,
                    string.IsNullOrWhiteSpace(language.Name) ? language.Code : language.Name.Trim(),
                    IsBuiltIn: false));
            }
        }

        return options;
    }

    public async Task<IReadOnlyDictionary<string, string>> GetOverridesAsync(string code, CancellationToken cancellationToken = default)
    {
        if (!IsValidCode(code))
        {
            return new Dictionary<string, string>();
        }

        var remote = await GetRemoteAsync(cancellationToken).ConfigureAwait(false);
        var published = remote.FirstOrDefault(language => language.Code == code);
        var cached = await ReadPackAsync(code, cancellationToken).ConfigureAwait(false);

        // The condition groups as (_remote non-empty) || cached is null. A code missing from a
        // successfully fetched, non-empty list yields no overrides even if a pack file exists.
        // When the list came from disk or was empty, the cached pack is still served.
        if (published is null)
        {
            // Sin confirmación del servidor no se invalida una caché válida.
            return _remote is not null && _remote.Count > 0 || cached is null
                ? new Dictionary<string, string>()
                : Sanitize(cached.Strings);
        }

        // El paquete en caché solo vale mientras coincida con la versión publicada.
        if (cached is not null && cached.UpdatedAt == published.UpdatedAt)
        {
            return Sanitize(cached.Strings);
        }

        // Only ApiException falls back to the stale cached pack. A download is attempted whenever
        // the cache is missing or its UpdatedAt differs from the published one.
        try
        {
            var pack = await api.GetLanguagePackAsync(code, cancellationToken).ConfigureAwait(false);
            await WritePackAsync(pack, cancellationToken).ConfigureAwait(false);
            return Sanitize(pack.Strings);
        }
        catch (ApiException exception)
        {
            LogPackFailed(logger, code, exception.Kind);
            return cached is null ? new Dictionary<string, string>() : Sanitize(cached.Strings);
        }
    }

    /// <summary>Actualiza la lista de idiomas en segundo plano sin bloquear el arranque.</summary>
    public Task<IReadOnlyCollection<string>> RefreshAsync(CancellationToken cancellationToken = default)
    {
        // A caller arriving while a refresh is running gets the same task, and its own
        // cancellation token is ignored. A completed task is replaced by a new run.
        lock (_refreshLock)
        {
            return _refreshing is { IsCompleted: false } current
                ? current
                : _refreshing = RefreshCoreAsync(cancellationToken);
        }
    }

    private async Task<IReadOnlyCollection<string>> RefreshCoreAsync(CancellationToken cancellationToken)
    {
        // Captured before FetchListAsync, which overwrites both _remote and the list file. In a
        // fresh process the comparison is against the list saved by an earlier run.
        var previous = _remote ?? (await ReadJsonAsync(ListFile, LanguageCacheJsonContext.Default.CachedLanguageList, cancellationToken)
            .ConfigureAwait(false))?.Languages;

        IReadOnlyList<LanguageDto> current;
        try
        {
            current = await FetchListAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (ApiException exception)
        {
            LogListFailed(logger, exception.Kind);
            return [];
        }

        var changes = Changes(previous ?? [], current);
        if (changes.Count > 0)
        {
            LanguagesUpdated?.Invoke(this, new LanguagesUpdatedEventArgs(changes));
        }

        return changes;
    }

    /// <summary>Códigos cuyo identificador o marca de actualización difieren entre dos listas publicadas.</summary>
    [SuppressMessage("Design", "CA1862:Use the StringComparer overload of string methods", Justification = "Códigos ASCII; se prefiere la lectura de LINQ a una clave de comparador.")]
    internal static IReadOnlyCollection<string> Changes(
        IReadOnlyList<LanguageDto> previous,
        IReadOnlyList<LanguageDto> current)
    {
        // Invalid codes are dropped, and for duplicates DistinctBy keeps the first entry. Example:
        // before {es:1, fr:2}, after {fr:3, de:4} gives de (added), es (removed), fr (changed), in
        // ordinal order.
        var before = previous
            .Where(language => IsValidCode(language.Code))
            .DistinctBy(language => language.Code)
            .ToDictionary(language => language.Code, language => language.UpdatedAt, StringComparer.Ordinal);
        var after = current
            .Where(language => IsValidCode(language.Code))
            .DistinctBy(language => language.Code)
            .ToDictionary(language => language.Code, language => language.UpdatedAt, StringComparer.Ordinal);

        return before.Keys.Union(after.Keys, StringComparer.Ordinal)
            .Where(code => !before.TryGetValue(code, out var previousUpdated)
                || !after.TryGetValue(code, out var currentUpdated)
                || previousUpdated != currentUpdated)
            .Order(StringComparer.Ordinal)
            .ToList();
    }

    /// <summary>Descarta entradas con identificadores no válidos, con valores vacíos o que exceden los límites.</summary>
    internal static Dictionary<string, string> Sanitize(IReadOnlyDictionary<string, string>? strings)
        => (strings ?? new Dictionary<string, string>())
            .Where(pair => KeyPattern().IsMatch(pair.Key)
                && !string.IsNullOrEmpty(pair.Value)
                && pair.Value.Length <= MaxStringLength)
            .Take(MaxStrings)
            .ToDictionary(pair => pair.Key, pair => pair.Value, StringComparer.Ordinal);

    private async Task<IReadOnlyList<LanguageDto>> GetRemoteAsync(CancellationToken cancellationToken)
    {
        if (_remote is not null)
        {
            return _remote;
        }

        try
        {
            // Once this succeeds, _remote is set and later calls skip the network. After a failure
            // nothing is remembered, so the next call tries again.
            return await FetchListAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (ApiException exception)
        {
            LogListFailed(logger, exception.Kind);
            return (await ReadJsonAsync(ListFile, LanguageCacheJsonContext.Default.CachedLanguageList, cancellationToken)
                .ConfigureAwait(false))?.Languages ?? [];
        }
    }

    private async Task<IReadOnlyList<LanguageDto>> FetchListAsync(CancellationToken cancellationToken)
    {
        var languages = await api.GetLanguagesAsync(cancellationToken).ConfigureAwait(false);
        // Stored in memory before the file write, so a failed write leaves the in-memory list
        // usable.
        _remote = languages;
        await WriteJsonAsync(ListFile, new CachedLanguageList([.. languages]),
            LanguageCacheJsonContext.Default.CachedLanguageList, cancellationToken).ConfigureAwait(false);
        return languages;
    }

    private string ListFile => Path.Combine(paths.LanguagesDirectory, "languages.json");

    private Task<LanguagePackDto?> ReadPackAsync(string code, CancellationToken cancellationToken)
        => ReadJsonAsync(PackFile(code), LanguageCacheJsonContext.Default.LanguagePackDto, cancellationToken);

    private Task WritePackAsync(LanguagePackDto pack, CancellationToken cancellationToken)
        => IsValidCode(pack.Code)
            ? WriteJsonAsync(PackFile(pack.Code), pack, LanguageCacheJsonContext.Default.LanguagePackDto, cancellationToken)
            : Task.CompletedTask;

    /// <summary>
    /// Callers pass codes that matched CodePattern, which allows only letters and one hyphen, so
    /// the file name stays inside the languages directory.
    /// </summary>
    private string PackFile(string code) => Path.Combine(paths.LanguagesDirectory, code + ".json");

    /// <summary>
    /// A missing file, malformed JSON or an access error all yield null. Other exceptions, such as
    /// cancellation, propagate to the caller.
    /// </summary>
    private async Task<T?> ReadJsonAsync<T>(string file, JsonTypeInfo<T> typeInfo, CancellationToken cancellationToken) where T : class
    {
        if (!File.Exists(file))
        {
            return null;
        }

        try
        {
            await using var stream = File.OpenRead(file);
            return await JsonSerializer.DeserializeAsync(stream, typeInfo, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is JsonException or IOException or UnauthorizedAccessException)
        {
            LogCacheError(logger, exception);
            return null;
        }
    }

    /// <summary>La caché de idiomas no afecta el inicio del juego: los errores se registran y se descartan.</summary>
    private async Task WriteJsonAsync<T>(string file, T value, JsonTypeInfo<T> typeInfo, CancellationToken cancellationToken)
    {
        try
        {
            Directory.CreateDirectory(paths.LanguagesDirectory);
            // Serializing to a side file and then moving it over the target means a reader never
            // opens a half-written cache file.
            var temporaryFile = file + ".tmp";
            await using (var stream = File.Create(temporaryFile))
            {
                await JsonSerializer.SerializeAsync(stream, value, typeInfo, cancellationToken).ConfigureAwait(false);
            }

            File.Move(temporaryFile, file, overwrite: true);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            LogCacheError(logger, exception);
        }
    }

    /// <summary>
    /// Accepts "es" or "es-ES". Forms such as "ES", "es-es" or "spa" are rejected.
    /// </summary>
    [GeneratedRegex("^[a-z]{2}(-[A-Z]{2})?$")]
    private static partial Regex CodePattern();

    /// <summary>
    /// A key must start with a letter and be at most 100 characters long, for example "Menu_Play2".
    /// </summary>
    [GeneratedRegex("^[A-Za-z][A-Za-z0-9_]{0,99}$")]
    private static partial Regex KeyPattern();

    [LoggerMessage(Level = LogLevel.Information, Message = "No se pudo obtener la lista de idiomas ({Kind})")]
    private static partial void LogListFailed(ILogger logger, ApiErrorKind kind);

    [LoggerMessage(Level = LogLevel.Information, Message = "No se pudo descargar el paquete de idioma {Code} ({Kind})")]
    private static partial void LogPackFailed(ILogger logger, string code, ApiErrorKind kind);

    /// <summary>
    /// Cache problems are logged at Warning with the exception attached. List and pack download
    /// failures are logged at Information with only the error kind.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Warning, Message = "Error en la caché local de idiomas")]
    private static partial void LogCacheError(ILogger logger, Exception exception);
}
