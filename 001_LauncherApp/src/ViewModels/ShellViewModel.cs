using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Services;
using Launcher.App.Localization;
using Launcher.Core.Api;
using Launcher.Core.Auth;
using Launcher.Core.Localization;
using Launcher.Core.Platform;
using Launcher.Core.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.App.ViewModels;

/// <summary>
/// The main window's view model: the page on screen (welcome, sign-in or main), the dialog over
/// it, and the start-up flow that picks the first page.
/// </summary>
public sealed partial class ShellViewModel : ViewModelBase, INavigator
{
    private readonly IServiceProvider _services;
    private readonly ISessionService _session;
    private readonly ISettingsService _settings;
    private readonly ILanguagePackService _languagePacks;
    private readonly ILauncherApiClient _api;
    private readonly IUpdateService _updates;
    private readonly IUrlOpener _urlOpener;

    [ObservableProperty]
    private ViewModelBase? _currentPage;

    [ObservableProperty]
    private ViewModelBase? _activeDialog;

    [ObservableProperty]
    private bool _isLoading = true;

    /// <summary>Set when this version is below the API's minimum: the window then shows only that.</summary>
    [ObservableProperty]
    private string? _updateRequiredMessage;

    [ObservableProperty]
    private string? _updateDownloadUrl;

    public ShellViewModel(IServiceProvider services, ISessionService session, ISettingsService settings,
        ILanguagePackService languagePacks, ILauncherApiClient api, IUpdateService updates, IUrlOpener urlOpener)
    {
        _services = services;
        _session = session;
        _settings = settings;
        _languagePacks = languagePacks;
        _api = api;
        _updates = updates;
        _urlOpener = urlOpener;
        _session.SessionExpired += (_, _) =>
            Dispatcher.UIThread.Post(() => NavigateToLogin(Localizer.Instance["Login_SessionExpired"]));
        // Applied before the handler returns, so a page built right after a sign-in that changes
        // the language already reads the new texts.
        _settings.LanguageChanged += (_, _) => Dispatcher.UIThread.Invoke(() => _ = ApplyLanguageAsync());
        _languagePacks.LanguagesUpdated += (_, e) =>
        {
            if (e.Codes.Contains(_settings.Language))
            {
                Dispatcher.UIThread.Post(() => _ = ApplyLanguageAsync());
            }
        };
    }

    /// <summary>
    /// First run shows the welcome; otherwise a saved session leads to the main screen (offline
    /// when the API can't be reached) and no session to sign-in.
    /// </summary>
    public async Task StartAsync()
    {
        IsLoading = true;
        try
        {
            // The saved language applies at once; the server's strings for it follow when they
            // arrive, so a slow API does not hold up the start.
            _ = ApplyLanguageAsync();
            // Asked alongside the rest of the start, so an unreachable API is waited for only once.
            _ = CheckLauncherVersionAsync();
            if (!_settings.Current.WelcomeCompleted)
            {
                Show(_services.GetRequiredService<WelcomeViewModel>());
                return;
            }

            RestoreResult restored;
            try
            {
                restored = await _session.TryRestoreAsync();
            }
            catch (ApiException)
            {
                // A stored session the API refuses in any other way asks for a new sign-in.
                restored = RestoreResult.NoSession;
            }

            switch (restored)
            {
                case RestoreResult.Restored:
                    NavigateToHome(isOffline: false);
                    break;
                case RestoreResult.Offline:
                    NavigateToHome(isOffline: true);
                    break;
                default:
                    NavigateToLogin();
                    break;
            }
        }
        finally
        {
            IsLoading = false;
        }
    }

    public void NavigateToLogin(string? message = null)
    {
        var login = _services.GetRequiredService<LoginViewModel>();
        login.ErrorMessage = message;
        ActiveDialog = null;
        Show(login);
    }

    public void NavigateToHome(bool isOffline)
    {
        var main = _services.GetRequiredService<MainViewModel>();
        ActiveDialog = null;
        Show(main);
        _ = main.InitializeAsync(isOffline);
    }

    public void ShowSettings()
    {
        var settings = _services.GetRequiredService<SettingsViewModel>();
        ActiveDialog = settings;
        _ = settings.LoadAsync();
    }

    public void ShowProfile()
    {
        var summary = _services.GetRequiredService<ProfileSummaryViewModel>();
        ActiveDialog = summary;
        _ = summary.InitializeAsync();
    }

    public void EditProfile() => ActiveDialog = _services.GetRequiredService<ProfileViewModel>();

    public void CloseOverlay() => ActiveDialog = null;

    /// <summary>
    /// Closes settings; a new install folder or download node has the game checked again.
    /// </summary>
    public void GameSettingsSaved(bool gameSettingsChanged)
    {
        CloseOverlay();
        if (gameSettingsChanged && CurrentPage is MainViewModel main)
        {
            _ = main.Game.VerifyAsync(showPrompt: true);
        }
    }

    /// <summary>
    /// A version below the API's minimum updates itself where Velopack installed it, and otherwise
    /// shows the update-required screen with the download link. Without an answer the start goes on.
    /// </summary>
    public async Task CheckLauncherVersionAsync()
    {
        LauncherVersionDto version;
        try
        {
            version = await _api.GetLauncherVersionAsync();
        }
        catch (ApiException)
        {
            return;
        }

        if (!VersionComparer.IsOlderThan(AppInfo.Version, version.Minimum)
            || await _updates.TryUpdateAndRestartAsync())
        {
            return;
        }

        // No dialog stays over the update-required screen.
        ActiveDialog = null;
        UpdateDownloadUrl = string.IsNullOrWhiteSpace(version.DownloadUrl) ? null : version.DownloadUrl;
        UpdateRequiredMessage = Localizer.Instance.Format("Update_RequiredMessage", AppInfo.Version, version.Minimum);
    }

    [RelayCommand]
    private Task DownloadUpdateAsync() => _urlOpener.OpenExternalAsync(UpdateDownloadUrl!);

    private void Show(ViewModelBase page)
    {
        (CurrentPage as IDisposable)?.Dispose();
        CurrentPage = page;
    }

    /// <summary>
    /// The saved language, with the strings the server publishes for it laid over the built-in
    /// ones.
    /// </summary>
    private Task ApplyLanguageAsync() => ApplyLanguageAsync(_settings.Language, _languagePacks);

    /// <summary>
    /// Switches the texts to a language at once, then lays its server strings over them unless
    /// another language was chosen meanwhile.
    /// </summary>
    internal static async Task ApplyLanguageAsync(string language, ILanguagePackService languagePacks)
    {
        Localizer.Instance.SetLanguage(language);
        var overrides = await languagePacks.GetOverridesAsync(language);
        if (Localizer.Instance.Culture.Name == language)
        {
            Localizer.Instance.SetOverrides(overrides);
        }
    }
}
