/*
 * Drives the game view model through install, verify, repair and play against the fixture's
 * server. After sign-in, PrimaryCommand acts on the current state: from NotInstalled it installs,
 * and from Ready it launches. The repair test zeroes a downloaded file so that verification
 * reports it as pending. The play test puts the repository's stubs folder first on PATH, so
 * launching runs the wine found there. That wine is expected to write its command line and pid to
 * the file named by STUB_WINE_RECORD.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Avalonia.Headless.XUnit;
using Launcher.App.ViewModels;
using Launcher.Core.Auth;
using Launcher.Core.Patching;
using Launcher.Core.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Tests;

[Collection(StubCollection.Name)]
public class GameTests(StubServerFixture stub)
{
    [AvaloniaFact]
    public async Task Install_ends_ready_and_a_damaged_file_is_repaired()
    {
        using var services = stub.Launcher();
        await services.GetRequiredService<ISessionService>().LoginAsync("alice@example.test", "alice-pass-1", false);
        var game = services.GetRequiredService<GameViewModel>();

        await game.InitializeAsync();
        Assert.Equal(GameState.NotInstalled, game.State);
        Assert.True(game.IsPromptVisible);

        await game.PrimaryCommand.ExecuteAsync(null);
        Assert.Equal(GameState.Ready, game.State);
        Assert.True(game.IsProcessDone);

        var file = Path.Combine(game.InstallDirectoryText, "Data", "common.dat");
        var original = File.ReadAllBytes(file);
        // The file keeps its length and only its bytes change, so verification has to notice a
        // content change.
        File.WriteAllBytes(file, new byte[original.Length]);
        await game.VerifyFilesCommand.ExecuteAsync(null);
        Assert.Equal(GameState.NeedsUpdate, game.State);
        // The pending path uses forward slashes, whatever the platform separator.
        Assert.Contains("Data/common.dat", game.PendingFilesText);

        // Accepting the prompt fetches the pending file again, and its bytes must match the copy
        // read before the damage.
        await game.AcceptPromptCommand.ExecuteAsync(null);
        Assert.Equal(GameState.Ready, game.State);
        Assert.Equal(original, File.ReadAllBytes(file));
    }

    [AvaloniaFact]
    public async Task Play_writes_the_locale_and_starts_the_game_through_wine()
    {
        var record = Path.Combine(TestApi.TempDirectory(), "wine.log");
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", StubsDirectory() + Path.PathSeparator + path);
        Environment.SetEnvironmentVariable("STUB_WINE_RECORD", record);
        try
        {
            using var services = stub.Launcher();
            await services.GetRequiredService<ISessionService>().LoginAsync("alice@example.test", "alice-pass-1", false);
            // The locale is stored under the "main" key before launch and is read back from the
            // install's config afterwards.
            services.GetRequiredService<ISettingsService>().Update(settings => settings.GameLocales["main"] = "enUS");
            var game = services.GetRequiredService<GameViewModel>();
            await game.InitializeAsync();
            await game.PrimaryCommand.ExecuteAsync(null);
            Assert.Equal(GameState.Ready, game.State);

            // The state is already Ready, so this second PrimaryCommand call launches instead of
            // installing.
            await game.PrimaryCommand.ExecuteAsync(null);

            Assert.Equal("enUS", GameLocales.ReadFromConfig(game.InstallDirectoryText));
            var line = File.ReadAllText(record);
            Assert.Contains(Path.Combine(game.InstallDirectoryText, "Game.exe"), line);
            // The pid is the text after "pid=" up to the next space. The process is killed so that
            // it does not outlive the test.
            Process.GetProcessById(int.Parse(line.Split("pid=")[1].Split(' ')[0])).Kill();
        }
        finally
        {
            // PATH is restored and the record variable cleared even when an assert fails.
            Environment.SetEnvironmentVariable("PATH", path);
            Environment.SetEnvironmentVariable("STUB_WINE_RECORD", null);
        }
    }

    /// <summary>The repository's stubs/ folder, found from this source file's path.</summary>
    private static string StubsDirectory([CallerFilePath] string source = "")
        => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source)!, "..", "..", "stubs"));
}
