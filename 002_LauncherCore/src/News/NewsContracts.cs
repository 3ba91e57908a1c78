/*
 * IImageCache returns image bytes by URL, possibly null, and drops entries older than a given age.
 * INewsService pages news by query, reads a cached front page, and fetches details and categories.
 */
using Launcher.Core.Api;

namespace Launcher.Core.News;

public interface IImageCache
{
    Task<byte[]?> GetAsync(string url, CancellationToken cancellationToken = default);

    void Cleanup(TimeSpan maxAge);
}

public interface INewsService
{
    Task<NewsPageResult> GetPageAsync(NewsQuery query, CancellationToken cancellationToken = default);

    Task<NewsPageDto?> GetCachedFrontPageAsync(CancellationToken cancellationToken = default);

    Task<NewsItemDto> GetDetailAsync(string slug, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<NewsCategoryDto>> GetCategoriesAsync(CancellationToken cancellationToken = default);
}
