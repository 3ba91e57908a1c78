/*
 * Serves news pages, details and categories from the launcher API, keeping a single on-disk copy
 * of the default first page for the current language. The first page is fetched conditionally with
 * the stored ETag; a fresh response overwrites the cache, a not-modified response reuses it, and
 * network or server failures fall back to it. Cache reads discard entries written for another
 * language, and writes go through a temporary file that then replaces the cache file.
 */
using System.Text.Json;
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.News;

public sealed partial class NewsService : INewsService
{
    public const int PageSize = 9;
    private ILauncherApiClient _api;
    private ILanguageProvider _languageProvider;
    private LauncherPaths _paths;
    private ILogger<NewsService> _logger;

    public NewsService(ILauncherApiClient api, ILanguageProvider languageProvider, LauncherPaths paths, ILogger<NewsService> logger)
    {
        _api = api;
        _languageProvider = languageProvider;
        _paths = paths;
        _logger = logger;
    }

    /// <summary>
    /// Only the unfiltered first page is cached, per language: it is fetched with the cached ETag,
    /// and a network or server error serves the cached copy, flagged as such. Other pages go
    /// straight to the API.
    /// </summary>
    public async Task<NewsPageResult> GetPageAsync(NewsQuery query, CancellationToken cancellationToken = default)
    {
        // Only a query equal to one built with just PerPage set to 9 takes the cached path; any
        // other page, filter or size goes straight to the API, so its errors propagate with no
        // cached fallback.
        if (query != new NewsQuery(PerPage: PageSize))
        {
            var response = await _api.GetNewsAsync(query, null, cancellationToken).ConfigureAwait(false);
            return new NewsPageResult(response.Value!, IsFromCache: false);
        }

        // The cache is read first because it supplies both the ETag for the conditional request
        // and the fallback page for the catch below.
        var cached = await ReadCacheAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var response = await _api.GetNewsAsync(query, cached?.ETag, cancellationToken).ConfigureAwait(false);
            if (response.NotModified)
            {
                // A 304 with nothing cached cannot be shown.
                return cached is not null
                    ? new NewsPageResult(cached.Page, IsFromCache: false)
                    : throw new ApiException(ApiErrorKind.InvalidResponse);
            }

            // The entry is stamped with the current language so a later read after a language
            // switch discards it instead of showing news in the wrong language.
            await WriteCacheAsync(new CachedNewsPage(_languageProvider.Language, response.ETag, response.Value!),
                cancellationToken).ConfigureAwait(false);
            return new NewsPageResult(response.Value!, IsFromCache: false);
        }
        catch (ApiException ex) when (cached is not null && ex.Kind is ApiErrorKind.Network or ApiErrorKind.Server)
        {
            return new NewsPageResult(cached.Page, IsFromCache: true);
        }
    }

    public async Task<NewsPageDto?> GetCachedFrontPageAsync(CancellationToken cancellationToken = default)
        => (await ReadCacheAsync(cancellationToken).ConfigureAwait(false))?.Page;

    public Task<NewsItemDto> GetDetailAsync(string slug, CancellationToken cancellationToken = default)
        => _api.GetNewsDetailAsync(slug, cancellationToken);

    public Task<IReadOnlyList<NewsCategoryDto>> GetCategoriesAsync(CancellationToken cancellationToken = default)
        => _api.GetNewsCategoriesAsync(cancellationToken);

    private async Task<CachedNewsPage?> ReadCacheAsync(CancellationToken cancellationToken)
    {
        // A missing cache file is the normal first-run case and returns null without logging.
        if (!File.Exists(_paths.NewsCacheFile)) return null;
        try
        {
            await using FileStream stream = File.OpenRead(_paths.NewsCacheFile);
            CachedNewsPage? cached = await JsonSerializer.DeserializeAsync(stream, NewsCacheJsonContext.Default.CachedNewsPage, cancellationToken).ConfigureAwait(false);
            // An entry saved for another language counts as absent, so the next fetch sends no
            // ETag and gets a full response.
            return cached?.Language == _languageProvider.Language ? cached : null;
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            LogCacheError(_logger, ex);
            return null;
        }
    }

    /// <summary>
    /// Failures are logged and swallowed so that a cache that cannot be written never fails a fetch
    /// that already succeeded.
    /// </summary>
    private async Task WriteCacheAsync(CachedNewsPage cached, CancellationToken cancellationToken)
    {
        try
        {
            Directory.CreateDirectory(_paths.CacheDirectory);
            // Serializing into a side file and then moving it over the cache keeps a reader from
            // seeing a half-written JSON file.
            string temporaryFile = _paths.NewsCacheFile + ".tmp";
            await using (FileStream stream = File.Create(temporaryFile))
            {
                await JsonSerializer.SerializeAsync(stream, cached, NewsCacheJsonContext.Default.CachedNewsPage, cancellationToken).ConfigureAwait(false);
            }
            File.Move(temporaryFile, _paths.NewsCacheFile, true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            LogCacheError(_logger, ex);
        }
    }

    [LoggerMessage(Level = LogLevel.Warning, Message = "Error en la caché local de noticias")]
    private static partial void LogCacheError(ILogger logger, Exception exception);
}
