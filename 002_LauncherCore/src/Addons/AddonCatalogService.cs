/*
 * Fetches addon highlights and single-addon details from the API and writes each successful
 * response to a JSON cache file, tagged with the current language and stripped of per-user fields.
 * When the API call fails with a network or server error, both methods fall back to that cache,
 * but only if the cached language matches the current one; any other error propagates.
 * GetDetailAsync then falls back further by searching the cached highlights lists for the slug.
 * The boolean in each result is true when the data came from the cache.
 */
using System.Text.RegularExpressions;
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Addons;

public sealed partial class AddonCatalogService(ILauncherApiClient api, ILanguageProvider languageProvider,
    LauncherPaths paths, ILogger<AddonCatalogService> logger) : IAddonCatalogService
{
    public async Task<AddonHighlightsResult> GetHighlightsAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            var highlights = await api.GetAddonHighlightsAsync(cancellationToken).ConfigureAwait(false);
            // The cached copy drops Acquired and UserRating, but the live response returned below
            // keeps them.
            var cached = new CachedAddonHighlights(languageProvider.Language, WithoutUserData(highlights));
            await CacheFile.WriteAsync(paths.AddonHighlightsCacheFile, cached,
                AddonCacheJsonContext.Default.CachedAddonHighlights, logger, cancellationToken).ConfigureAwait(false);
            return new AddonHighlightsResult(highlights, false);
        }
        catch (ApiException exception) when (exception.Kind is ApiErrorKind.Network or ApiErrorKind.Server)
        {
            var cached = await ReadHighlightsAsync(cancellationToken).ConfigureAwait(false);
            if (cached is null)
            {
                // Without a usable cache the original API exception is rethrown unchanged.
                throw;
            }

            return new AddonHighlightsResult(cached, true);
        }
    }

    public async Task<AddonDetailResult> GetDetailAsync(string slug, CancellationToken cancellationToken = default)
    {
        // Null when the slug fails SlugPattern; in that case nothing is written or read for this
        // addon.
        var file = DetailFile(slug);
        try
        {
            var addon = await api.GetAddonAsync(slug, cancellationToken).ConfigureAwait(false);
            if (file is not null)
            {
                await CacheFile.WriteAsync(file, new CachedAddonDetail(languageProvider.Language, WithoutUserData(addon)),
                    AddonCacheJsonContext.Default.CachedAddonDetail, logger, cancellationToken).ConfigureAwait(false);
            }

            return new AddonDetailResult(addon, false);
        }
        catch (ApiException exception) when (exception.Kind is ApiErrorKind.Network or ApiErrorKind.Server)
        {
            var cached = file is null ? null : await CacheFile.ReadAsync(file, AddonCacheJsonContext.Default.CachedAddonDetail,
                logger, cancellationToken).ConfigureAwait(false);
            if (cached is not null && cached.Language == languageProvider.Language)
            {
                return new AddonDetailResult(cached.Addon, true);
            }

            var highlights = await ReadHighlightsAsync(cancellationToken).ConfigureAwait(false);
            // Lists are searched in this order and the first addon with a matching slug wins, so
            // an addon that appears in several lists is taken from Featured first.
            var addon = highlights is null ? null : highlights.Featured.Concat(highlights.Top)
                .Concat(highlights.Newest).Concat(highlights.MostDownloaded)
                .Concat(highlights.TopRated).FirstOrDefault(addon => addon.Slug == slug);
            if (addon is null)
            {
                throw;
            }

            return new AddonDetailResult(addon, true);
        }
    }

    private async Task<AddonHighlightsDto?> ReadHighlightsAsync(CancellationToken cancellationToken)
    {
        var cached = await CacheFile.ReadAsync(paths.AddonHighlightsCacheFile,
            AddonCacheJsonContext.Default.CachedAddonHighlights, logger, cancellationToken).ConfigureAwait(false);
        // A cache written under another language counts as absent and yields null.
        return cached?.Language == languageProvider.Language ? cached.Highlights : null;
    }

    /// <summary>
    /// Only slugs of 1 to 120 ASCII letters, digits, underscores or hyphens get a cache path:
    /// "my-addon" maps to addon-my-addon.json in AddonsCacheDirectory, while "../x" gets null.
    /// </summary>
    private string? DetailFile(string slug) =>
        SlugPattern().IsMatch(slug) ? Path.Combine(paths.AddonsCacheDirectory, "addon-" + slug + ".json") : null;

    private static AddonDto WithoutUserData(AddonDto addon) =>
        addon with { Acquired = null, UserRating = null };

    private static AddonHighlightsDto WithoutUserData(AddonHighlightsDto highlights) => new(
        [.. highlights.Featured.Select(WithoutUserData)],
        [.. highlights.MostDownloaded.Select(WithoutUserData)],
        [.. highlights.Newest.Select(WithoutUserData)],
        [.. highlights.TopRated.Select(WithoutUserData)],
        [.. highlights.Top.Select(WithoutUserData)]);

    [GeneratedRegex("^[A-Za-z0-9_-]{1,120}$")]
    private static partial Regex SlugPattern();
}
