/*
 * Tests HomeService and NewsService with FakeHandler answers and a temporary LauncherPaths folder.
 * The focus is ETag revalidation and the fallback to stored data when the API fails. The Home JSON
 * has four sections, one of them with an unknown type, and a refresh_seconds of 5. The news
 * answers come from a queue, in call order. A fresh service over the same paths reads what an
 * earlier one stored, so the cache lives on disk, not in the service instance.
 */
using System.Net;
using Launcher.Core.Api;
using Launcher.Core.Home;
using Launcher.Core.News;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging.Abstractions;

namespace Launcher.Tests;

public class HomeAndNewsServiceTests
{
    /// <summary>
    /// Expected kinds are Hero, Shortcuts and Custom. The section typed no-such-kind is dropped,
    /// and the type spelled "Custom" still parses.
    /// </summary>
    private const string Home = """
        {"refresh_seconds":5,"support_url":"https://support.example/","sections":[
          {"id":1,"type":"hero","title":"Top","items":[{"id":7,"slug":"patch","title":"Patch","excerpt":"New","image_url":"https://i/1.png","featured":true,"categories":[],"web_url":"https://w/patch","body_html":""}]},
          {"id":2,"type":"no-such-kind","title":"Skipped"},
          {"id":3,"type":"shortcuts","title":"Go","items":[{"label":"Settings","action":"section","section":"settings"}]},
          {"id":4,"type":"Custom","title":"Event","body":"Come","url":"https://e/","button_label":"Join"}]}
        """;

    private const string NewsPage = """
        {"data":[{"id":1,"slug":"a","title":"A","excerpt":"","image_url":"","featured":false,"categories":[],"web_url":"","body_html":""}],
         "meta":{"current_page":1,"last_page":1,"per_page":9,"total":1}}
        """;

    [Fact]
    public async Task Home_parses_known_sections_in_order_and_serves_the_cache_when_the_api_is_down()
    {
        var paths = new LauncherPaths(TestApi.TempDirectory());
        var online = true;
        // The lambda reads the captured online flag on every request, so flipping it at the next
        // step makes later calls throw.
        var api = TestApi.Client(new FakeHandler(_ => online
            ? WithETag(FakeHandler.Json(Home), "\"h1\"")
            : throw new HttpRequestException("down")));

        var live = await NewHomeService(api, paths).GetAsync();
        online = false;
        // A new HomeService over the same paths has no in-memory state, so this result can come
        // only from what the first call wrote under paths.
        var cached = await NewHomeService(api, paths).GetAsync();

        Assert.Equal([HomeSectionKind.Hero, HomeSectionKind.Shortcuts, HomeSectionKind.Custom],
            live.Sections.Select(section => section.Kind));
        Assert.Equal("patch", live.Sections[0].News.Single().Slug);
        Assert.Equal("settings", live.Sections[1].Shortcuts.Single().Section);
        Assert.Equal("Join", live.Sections[2].ButtonLabel);
        // The refresh_seconds of 5 comes back as HomeService.MinimumRefreshInterval.
        Assert.Equal(HomeService.MinimumRefreshInterval, live.RefreshInterval);
        Assert.False(live.IsFromCache);
        Assert.True(cached.IsFromCache);
        // The cached copy keeps the same section ids in the same order.
        Assert.Equal(live.Sections.Select(section => section.Id), cached.Sections.Select(section => section.Id));
    }

    [Fact]
    public async Task Home_without_cache_lets_the_api_error_through()
    {
        // The folder is fresh and empty, so there is no cache and the network error surfaces as
        // ApiException.
        var api = TestApi.Client(new FakeHandler(_ => throw new HttpRequestException("down")));

        var error = await Assert.ThrowsAsync<ApiException>(
            () => NewHomeService(api, new LauncherPaths(TestApi.TempDirectory())).GetAsync());

        Assert.Equal(ApiErrorKind.Network, error.Kind);
    }

    [Fact]
    public async Task News_front_page_is_revalidated_with_its_etag_and_served_from_cache_when_offline()
    {
        var paths = new LauncherPaths(TestApi.TempDirectory());
        // The three answers are dequeued in order: 200 with ETag "n1", then 304, then 503.
        var answers = new Queue<Func<HttpResponseMessage>>([
            () => WithETag(FakeHandler.Json(NewsPage), "\"n1\""),
            () => new HttpResponseMessage(HttpStatusCode.NotModified),
            () => new HttpResponseMessage(HttpStatusCode.ServiceUnavailable),
        ]);
        var handler = new FakeHandler(_ => answers.Dequeue()());
        var news = new NewsService(TestApi.Client(handler), new FixedLanguage(), paths, NullLogger<NewsService>.Instance);

        var first = await news.GetPageAsync(new NewsQuery());
        var notModified = await news.GetPageAsync(new NewsQuery());
        var offline = await news.GetPageAsync(new NewsQuery());

        Assert.False(first.IsFromCache);
        // The second request carries the ETag from the first answer as If-None-Match.
        Assert.Equal("\"n1\"", handler.Requests[1].Headers.IfNoneMatch.Single().ToString());
        // A 304 is not treated as a cache fallback, yet the page still holds the stored data,
        // since the 304 has no body.
        Assert.False(notModified.IsFromCache);
        Assert.Equal("a", notModified.Page.Data.Single().Slug);
        // The 503 falls back to the stored front page and is flagged as coming from the cache.
        Assert.True(offline.IsFromCache);
        Assert.Equal("a", offline.Page.Data.Single().Slug);
    }

    [Fact]
    public async Task News_other_pages_are_not_served_from_the_front_page_cache()
    {
        var paths = new LauncherPaths(TestApi.TempDirectory());
        var online = true;
        var news = new NewsService(
            TestApi.Client(new FakeHandler(_ => online ? FakeHandler.Json(NewsPage) : throw new HttpRequestException("down"))),
            new FixedLanguage(), paths, NullLogger<NewsService>.Instance);
        await news.GetPageAsync(new NewsQuery());
        online = false;

        // Page 2 has no cached copy of its own, so the network error is thrown instead of
        // returning the front page.
        await Assert.ThrowsAsync<ApiException>(() => news.GetPageAsync(new NewsQuery(2)));
    }

    private static HomeService NewHomeService(ILauncherApiClient api, LauncherPaths paths) =>
        new(api, new FixedLanguage(), paths, NullLogger<HomeService>.Instance);

    private static HttpResponseMessage WithETag(HttpResponseMessage response, string etag)
    {
        response.Headers.ETag = new System.Net.Http.Headers.EntityTagHeaderValue(etag);
        return response;
    }
}
