/*
 * Sets the fixture server's minimum and latest launcher versions through environment variables and
 * checks both update paths with a RecordingUpdateService. With 9.0.0 as the minimum, the shell
 * makes exactly one in-place update attempt, which answers false. It then shows a required-update
 * message with the site's download URL. MainViewModel, with its check interval shortened to 50 ms,
 * then reports 9.1.0 as ready, and restarting calls ApplyPendingUpdateAndRestart.
 */
using Avalonia.Headless.XUnit;
using Launcher.App.Services;
using Launcher.App.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Tests;

[Collection(StubCollection.Name)]
public class LauncherUpdateTests(StubServerFixture stub)
{
    [AvaloniaFact]
    public async Task A_version_below_the_minimum_asks_for_the_download_and_a_newer_one_is_fetched_in_the_background()
    {
        var updates = new RecordingUpdateService();
        // The registration is added after AddLauncher, so GetRequiredService resolves this later
        // IUpdateService registration.
        using var services = stub.Launcher(configure: s => s.AddSingleton<IUpdateService>(updates));
        // UpdateCheckInterval is static and shared by every MainViewModel, so the old value is
        // saved here and put back in finally.
        var interval = MainViewModel.UpdateCheckInterval;
        Environment.SetEnvironmentVariable("STUB_LAUNCHER_MIN_VERSION", "9.0.0");
        Environment.SetEnvironmentVariable("STUB_LAUNCHER_LATEST_VERSION", "9.1.0");
        try
        {
            var shell = services.GetRequiredService<ShellViewModel>();
            await shell.StartAsync();
            await TestApi.WaitFor(() => shell.UpdateRequiredMessage is not null);
            Assert.Equal(new Uri(stub.Root, "download").AbsoluteUri, shell.UpdateDownloadUrl);
            Assert.Equal(1, updates.UpdateAttempts);

            MainViewModel.UpdateCheckInterval = TimeSpan.FromMilliseconds(50);
            var main = services.GetRequiredService<MainViewModel>();
            // The task is not awaited; the test waits only for HasUpdateReady.
            _ = main.InitializeAsync(isOffline: false);
            await TestApi.WaitFor(() => main.HasUpdateReady);
            Assert.Contains("9.1.0", main.UpdateReadyMessage);
            main.RestartToUpdateCommand.Execute(null);
            Assert.True(updates.Applied);
        }
        finally
        {
            MainViewModel.UpdateCheckInterval = interval;
            Environment.SetEnvironmentVariable("STUB_LAUNCHER_MIN_VERSION", null);
            Environment.SetEnvironmentVariable("STUB_LAUNCHER_LATEST_VERSION", null);
        }
    }

    /// <summary>An update service for a program that Velopack did not install: nothing updates in place.</summary>
    private sealed class RecordingUpdateService : IUpdateService
    {
        public int UpdateAttempts { get; private set; }

        public bool Applied { get; private set; }

        public Task<bool> TryUpdateAndRestartAsync(CancellationToken cancellationToken = default)
        {
            UpdateAttempts++;
            // Each call is counted and answers false, so no in-place update happens.
            return Task.FromResult(false);
        }

        /// <summary>
        /// The returned version is the text that UpdateReadyMessage must contain.
        /// </summary>
        public Task<string?> DownloadPendingUpdateAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult<string?>("9.1.0");

        /// <summary>
        /// Only records the call, so the test process is not restarted.
        /// </summary>
        public void ApplyPendingUpdateAndRestart() => Applied = true;
    }
}
