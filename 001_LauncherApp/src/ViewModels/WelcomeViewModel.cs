using CommunityToolkit.Mvvm.Input;
using Launcher.App.Services;
using Launcher.Core.Settings;
using Microsoft.Extensions.Options;

namespace Launcher.App.ViewModels;

/// <summary>First-run screen: create an account on the web, sign in, or open settings.</summary>
public sealed partial class WelcomeViewModel(
    INavigator navigator,
    ISettingsService settings,
    IUrlOpener urlOpener,
    IOptions<WebOptions> web) : ViewModelBase
{
    [RelayCommand]
    private void OpenSettings() => navigator.ShowSettings();

    [RelayCommand]
    private Task CreateAccountAsync() => urlOpener.OpenTrustedAsync(web.Value.RegisterUrl);

    /// <summary>Leaving the welcome for sign-in marks it as seen, so later starts skip it.</summary>
    [RelayCommand]
    private void SignIn()
    {
        settings.CompleteWelcome();
        navigator.NavigateToLogin();
    }
}
