/*
 * Moves between the login and home screens, opens settings and profile, closes overlays and
 * reports saved game settings.
 */
namespace Launcher.App.ViewModels;

public interface INavigator
{
    void NavigateToLogin(string? message = null);
    void NavigateToHome(bool isOffline);
    void ShowSettings();
    void ShowProfile();
    void EditProfile();
    void CloseOverlay();
    void GameSettingsSaved(bool gameSettingsChanged);
}
