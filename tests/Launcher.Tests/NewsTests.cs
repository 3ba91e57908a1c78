using Avalonia.Headless.XUnit;
using Launcher.App.ViewModels;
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

        await news.InitializeAsync(isOffline: false);
        Assert.Equal(9, news.News.Count);
        await news.LoadMoreCommand.ExecuteAsync(null);
        Assert.Equal(11, news.News.Count);
        Assert.False(news.CanLoadMore);

        await TestApi.WaitFor(() => news.HasCategories && !news.IsLoading);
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
}
