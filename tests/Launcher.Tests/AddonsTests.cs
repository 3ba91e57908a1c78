/*
 * Drives the add-ons view model end to end against the fixture's server and checks the results on
 * disk. The first run has a Game.exe in the data folder's Game directory, so a download is
 * unpacked under Interface/AddOns, shows up as installed, and is removed again by uninstall. The
 * second run has no game folder. It points XDG_CONFIG_HOME at a temporary user-dirs.dirs so that
 * the zip lands in a Downloads folder the test controls. OpenSignedInAsync keeps the order each
 * run needs: sign in, resolve the view model, initialize it, then open the slug.
 */
using Launcher.App.ViewModels;
using Launcher.Core.Auth;
using Avalonia.Headless.XUnit;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Tests;

[Collection(StubCollection.Name)]
public class AddonsTests(StubServerFixture stub)
{
    [AvaloniaFact]
    public async Task A_free_addon_installs_into_the_game_uninstalls_and_without_a_game_is_saved_to_downloads()
    {
        var data = TestApi.TempDirectory();
        var addOns = Path.Combine(data, "Game", "Interface", "AddOns");
        // The harness sets Game:DefaultInstallDir to data/Game, so this folder with an empty
        // Game.exe is what separates this run from the later run that has no game.
        Directory.CreateDirectory(Path.Combine(data, "Game"));
        File.WriteAllText(Path.Combine(data, "Game", "Game.exe"), "");
        using (var services = stub.Launcher(dataDirectory: data))
        {
            var addons = await OpenSignedInAsync(services, "stub-bars");
            await addons.SelectedAddon!.DownloadCommand.ExecuteAsync(null);
            addons.CloseAddonCommand.Execute(null);

            // The add-on unpacks into more than one folder. The uninstall step below checks that
            // both StubBars and StubBars_Options are gone.
            Assert.True(Directory.Exists(Path.Combine(addOns, "StubBars_Options")));
            Assert.Equal("stub-bars", Assert.Single(addons.Installed).Slug);
            Assert.True(addons.Featured.Single(card => card.Slug == "stub-bars").IsInstalled);

            // Alice owns the paid Raid Planner: only its detail says so, and the download follows it.
            var opening = addons.OpenSlugAsync("raid-planner");
            // The handler is attached after OpenSlugAsync has returned its task but before that
            // task is awaited. The assert therefore needs a CanExecuteChanged raised while the
            // detail loads, as well as CanExecute being true.
            var refreshed = false;
            addons.SelectedAddon!.DownloadCommand.CanExecuteChanged += (_, _) => refreshed = true;
            await opening;
            Assert.True(refreshed && addons.SelectedAddon.DownloadCommand.CanExecute(null));

            await addons.OpenSlugAsync("stub-bars");
            addons.SelectedAddon!.UninstallCommand.Execute(null);
            // The folders are checked only after the confirm step has run as well.
            addons.SelectedAddon.ConfirmUninstallCommand.Execute(null);
            Assert.False(Directory.Exists(Path.Combine(addOns, "StubBars")));
            Assert.False(Directory.Exists(Path.Combine(addOns, "StubBars_Options")));
        }

        // No game folder: the zip goes to the Downloads folder that XDG user-dirs names.
        var config = TestApi.TempDirectory();
        var downloads = Path.Combine(config, "Downloads");
        File.WriteAllText(Path.Combine(config, "user-dirs.dirs"), $"XDG_DOWNLOAD_DIR=\"{downloads}\"\n");
        // The previous value is restored in finally, so later tests see the original
        // XDG_CONFIG_HOME even when an assert fails here; test parallelization is off for the
        // whole assembly.
        var previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        try
        {
            // No dataDirectory is given, so the harness makes a fresh folder with no Game.exe.
            using var services = stub.Launcher();
            var addons = await OpenSignedInAsync(services, "stub-bars");
            await addons.SelectedAddon!.DownloadCommand.ExecuteAsync(null);

            // The search covers subfolders, and exactly one file must exist, ending in .zip.
            Assert.EndsWith(".zip", Assert.Single(Directory.GetFiles(downloads, "*", SearchOption.AllDirectories)));
            Assert.False(addons.SelectedAddon.IsInstalled);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
        }
    }

    private static async Task<AddonsViewModel> OpenSignedInAsync(ServiceProvider services, string slug)
    {
        await services.GetRequiredService<ISessionService>().LoginAsync("alice@example.test", "alice-pass-1", false);
        var addons = services.GetRequiredService<AddonsViewModel>();
        await addons.InitializeAsync();
        await addons.OpenSlugAsync(slug);
        return addons;
    }
}
