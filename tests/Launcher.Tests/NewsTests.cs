/*
 * Exercises NewsViewModel with the stub server and with a scripted news service. The first test
 * pages through the news, filters by category, and opens and closes an article. The second starts
 * a load that stays pending, lets a reload finish, then fails the first load, and checks that this
 * late failure leaves no error or loading state behind.
 */
using Avalonia.Headless.XUnit;
using Launcher.App.ViewModels;
using Launcher.Core.Api;
using Launcher.Core.News;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Tests;

[Collection(StubCollection.Name)]
public class NewsTests(StubServerFixture stub)
{
    [AvaloniaFact]
    public async Task News_pages_filters_by_category_and_opens_an_article()
    {
        using var services = stub.Launcher();
        var news = services.GetRequiredService<NewsViewModel>();

        // The stub's first page holds nine items. Loading more brings the total to eleven and
        // leaves nothing further to fetch.
        await news.InitializeAsync(isOffline: false);
        Assert.Equal(9, news.News.Count);
        await news.LoadMoreCommand.ExecuteAsync(null);
        Assert.Equal(11, news.News.Count);
        Assert.False(news.CanLoadMore);

        // Categories and the filtered reload arrive without being awaited, so the test polls for
        // them.
        await TestApi.WaitFor(() => news.HasCategories && !news.IsLoading);
        // The first entry has no slug, unlike the server categories picked next.
        Assert.Null(news.Categories[0].Slug);
        news.SelectedCategory = news.Categories.Single(c => c.Slug == "mantenimiento");
        await TestApi.WaitFor(() => !news.IsLoading);
        Assert.Equal(["maintenance-dec-15", "maintenance-nov-18"], news.News.Select(n => n.Slug));

        await news.OpenNewsCommand.ExecuteAsync(news.News[0]);
        Assert.Equal("Planned maintenance from 06:00 to 08:00 UTC.", news.SelectedNews!.Body);
        Assert.Equal("MANTENIMIENTO", news.SelectedNews.Badges.Single().Text);
        news.CloseNewsCommand.Execute(null);
        Assert.Null(news.SelectedNews);
    }

    [AvaloniaFact]
    public async Task A_load_that_fails_after_a_newer_reload_is_dropped()
    {
        var first = new TaskCompletionSource<NewsPageResult>();
        var page = new NewsPageResult(new NewsPageDto([], new PageMetaDto(1, 1, 9, 0)), IsFromCache: false);
        var pages = new QueuedNews(first.Task, Task.FromResult(page));
        using var services = stub.Launcher(configure: s => s.AddSingleton<INewsService>(pages));
        var news = services.GetRequiredService<NewsViewModel>();

        // Not awaited yet. The queue gives the first page request the pending task and the
        // reload's request the finished empty page.
        var initial = news.InitializeAsync(isOffline: true);
        await news.ReloadCommand.ExecuteAsync(null);
        // The first task fails only now, so its error comes after the newer reload has already
        // completed.
        first.SetException(new ApiException(ApiErrorKind.Network));

        await initial;
        Assert.Null(news.ErrorMessage);
        Assert.False(news.IsLoading);
    }

    /// <summary>
    /// Answers page requests in turn with the tasks it was given.
    /// </summary>
    private sealed class QueuedNews(params Task<NewsPageResult>[] pages) : INewsService
    {
        /// <summary>
        /// Hands out the given tasks in order. A request beyond them makes Dequeue throw
        /// InvalidOperationException.
        /// </summary>
        private readonly Queue<Task<NewsPageResult>> _pages = new(pages);

        public Task<NewsPageResult> GetPageAsync(NewsQuery query, CancellationToken cancellationToken = default) => _pages.Dequeue();

        /// <summary>
        /// These members throw NotSupportedException, so any call to them fails the test.
        /// </summary>
        public Task<NewsPageDto?> GetCachedFrontPageAsync(CancellationToken cancellationToken = default) => throw new NotSupportedException();

        public Task<NewsItemDto> GetDetailAsync(string slug, CancellationToken cancellationToken = default) => throw new NotSupportedException();

        public Task<IReadOnlyList<NewsCategoryDto>> GetCategoriesAsync(CancellationToken cancellationToken = default) => throw new NotSupportedException();
    }
}
