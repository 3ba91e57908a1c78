/*
 * Renders the dashboard against the fixture's server, then again with a different API root,
 * started offline. Both runs must show the same eight section kinds in the server's order. The
 * offline run shares the first run's data folder, so its sections come from what the first run
 * left there.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Launcher.App.ViewModels;
using Launcher.App.Views;
using Launcher.Core.Auth;
using Launcher.Core.Home;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Tests;

[Collection(StubCollection.Name)]
public class DashboardTests(StubServerFixture stub)
{
    [AvaloniaFact]
    public async Task The_home_shows_the_servers_sections_in_order_and_the_cached_ones_when_offline()
    {
        HomeSectionKind[] expected =
        [
            HomeSectionKind.Hero, HomeSectionKind.Shortcuts, HomeSectionKind.Announcements, HomeSectionKind.Events,
            HomeSectionKind.News, HomeSectionKind.Updates, HomeSectionKind.Addons, HomeSectionKind.Custom,
        ];
        var data = TestApi.TempDirectory();
        using (var services = stub.Launcher(dataDirectory: data))
        {
            await services.GetRequiredService<ISessionService>().LoginAsync("alice@example.test", "alice-pass-1", false);
            var main = services.GetRequiredService<MainViewModel>();
            await main.InitializeAsync(isOffline: false);
            // Showing DashboardView in a headless window makes its bindings run against the loaded
            // sections, not just the view model.
            new Window { Content = new DashboardView { DataContext = main.Dashboard } }.Show();

            Assert.Equal(expected, main.Dashboard.Sections.Select(section => section.Kind));
            Assert.False(main.Dashboard.IsOffline);
        }

        // The same data folder is reused, but the API root now points elsewhere.
        using var offline = stub.Launcher(dataDirectory: data, apiRoot: new Uri("https://127.0.0.1:9/"));
        var cached = offline.GetRequiredService<MainViewModel>();
        await cached.InitializeAsync(isOffline: true);

        Assert.Equal(expected, cached.Dashboard.Sections.Select(section => section.Kind));
        // IsOffline follows the flag passed to InitializeAsync.
        Assert.True(cached.Dashboard.IsOffline);
    }
}
