/*
 * Drives SettingsViewModel against the stub server. Saving a new install folder and download node
 * stores both and tells the navigator that game settings changed. Choosing a language switches the
 * shared Localizer at once, picks up strings supplied by the server, and is kept on save.
 */
using Avalonia.Headless.XUnit;
using Launcher.App.Localization;
using Launcher.App.ViewModels;
using Launcher.Core.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Tests;

[Collection(StubCollection.Name)]
public class SettingsTests(StubServerFixture stub)
{
    [AvaloniaFact]
    public async Task Saving_a_new_folder_and_node_stores_them_and_reports_the_game_settings_changed()
    {
        // Records each GameSettingsSaved argument so the test can check what the save reported.
        var navigator = new RecordingNavigator();
        using var services = stub.Launcher(configure: s => s.AddSingleton<INavigator>(navigator));
        var settings = services.GetRequiredService<SettingsViewModel>();
        await settings.LoadAsync();
        var folder = Path.Combine(TestApi.TempDirectory(), "Game");

        settings.InstallDir = folder;
        settings.SelectedNode = settings.Nodes.Single(node => node.Node.Id == 2);
        settings.SaveSettingsCommand.Execute(null);

        var stored = services.GetRequiredService<ISettingsService>();
        Assert.Equal(folder, stored.InstallDirectory);
        Assert.Equal(2, stored.Current.DownloadNodeId);
        // Exactly one save was reported, and it flagged the game settings as changed.
        Assert.Equal([true], navigator.Saved);
        // Every listed node has a subtitle once settings have loaded.
        Assert.All(settings.Nodes, node => Assert.NotNull(node.Subtitle));
    }

    [AvaloniaFact]
    public async Task A_chosen_language_shows_at_once_with_the_servers_strings_and_is_kept_on_save()
    {
        using var services = stub.Launcher(configure: s => s.AddSingleton<INavigator>(new RecordingNavigator()));
        var settings = services.GetRequiredService<SettingsViewModel>();
        await settings.LoadAsync();
        try
        {
            settings.SelectedLanguage = settings.AvailableLanguages.Single(language => language.Code == "es");
            // Selecting a language switches the culture immediately, before any save.
            Assert.Equal("es", Localizer.Instance.Culture.Name);
            Assert.Equal("Iniciar sesión", Localizer.Instance["Home_SignIn"]);

            settings.SelectedLanguage = settings.AvailableLanguages.Single(language => language.Code == "pt-BR");
            // The pt-BR strings arrive without being awaited, so the test polls for one of them.
            await TestApi.WaitFor(() => Localizer.Instance["Home_Featured"] == "Destaques");
            settings.SaveSettingsCommand.Execute(null);

            Assert.Equal("pt-BR", services.GetRequiredService<ISettingsService>().Current.Language);
        }
        finally
        {
            // Localizer.Instance is shared by the whole process, so English is put back for the
            // tests that follow.
            Localizer.Instance.SetLanguage("en");
        }
    }

    private sealed class RecordingNavigator : INavigator
    {
        public List<bool> Saved { get; } = [];

        public void NavigateToLogin(string? message = null) { }
        public void NavigateToHome(bool isOffline) { }
        public void ShowSettings() { }
        public void ShowProfile() { }
        public void EditProfile() { }
        public void CloseOverlay() { }
        public void GameSettingsSaved(bool gameSettingsChanged) => Saved.Add(gameSettingsChanged);
    }
}
