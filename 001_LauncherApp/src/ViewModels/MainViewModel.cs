using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.App.Services;
using Launcher.Core.Api;
using Launcher.Core.Auth;
using Launcher.Core.Localization;
using Launcher.Core.News;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Launcher.App.ViewModels;

/// <summary>
/// Shell shown after opening the launcher: owns the tabs, the account bar and every section.
/// </summary>
public sealed partial class MainViewModel : ViewModelBase, ISectionNavigator, IDisposable
{
    // Settable so tests can shorten the wait between update checks.
    internal static TimeSpan UpdateCheckInterval { get; set; } = TimeSpan.FromMinutes(30);

    private readonly ISessionService _session;
    private readonly IImageCache _imageCache;
    private readonly IUrlOpener _urlOpener;
    private readonly INavigator _navigator;
    private readonly IUpdateService _updates;
    private readonly ILauncherApiClient _api;
    private readonly ILanguagePackService _languagePacks;
    private readonly ILogger<MainViewModel> _logger;
    private readonly WebOptions _web;
    private readonly CancellationTokenSource _lifetime = new();
    // The version whose bar was dismissed; only a newer one is fetched again.
    private string? _dismissedUpdate;

    public MainViewModel(ISessionService session, IImageCache imageCache, IUrlOpener urlOpener,
        INavigator navigator, IUpdateService updates, ILauncherApiClient api, ILanguagePackService languagePacks,
        IOptions<WebOptions> web, DashboardViewModel dashboard, NewsViewModel news, AddonsViewModel addons,
        GameViewModel game, ILogger<MainViewModel> logger)
    {
        _session = session;
        _imageCache = imageCache;
        _urlOpener = urlOpener;
        _navigator = navigator;
        _updates = updates;
        _api = api;
        _languagePacks = languagePacks;
        _web = web.Value;
        _logger = logger;
        Dashboard = dashboard;
        News = news;
        Addons = addons;
        Game = game;
        // The home section is the default. Its value matches the default MainTab only if Home is
        // that enum's zero value.
        _currentSection = dashboard;
        _session.UserChanged += OnUserChanged;
    }

    public DashboardViewModel Dashboard { get; }

    public NewsViewModel News { get; }

    /// <summary>Browsable add-on catalog.</summary>
    public AddonsViewModel Addons { get; }

    /// <summary>Play-or-install state shown next to the account.</summary>
    public GameViewModel Game { get; }

    [ObservableProperty]
    private bool _isOffline;

    /// <summary>True while an account is signed in.</summary>
    public bool IsAuthenticated => _session.CurrentUser is not null;

    public string? DisplayName => _session.CurrentUser?.DisplayName;

    /// <summary>Small circular avatar of the signed-in account; null until loaded or when offline.</summary>
    [ObservableProperty]
    private Bitmap? _avatar;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsHomeTab), nameof(IsNewsTab), nameof(IsAddonsTab))]
    private MainTab _selectedTab;

    [ObservableProperty]
    private ViewModelBase _currentSection;

    public bool IsHomeTab => SelectedTab == MainTab.Home;

    public bool IsNewsTab => SelectedTab == MainTab.News;

    public bool IsAddonsTab => SelectedTab == MainTab.Addons;

    /// <summary>Version already downloaded in the background, waiting to be applied; null when there is none.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasUpdateReady), nameof(UpdateReadyMessage))]
    private string? _updateReadyVersion;

    public bool HasUpdateReady => UpdateReadyVersion is not null;

    public string? UpdateReadyMessage => UpdateReadyVersion is null ? null
        : Localizer.Instance.Format("Update_ReadyMessage", UpdateReadyVersion);

    /// <summary>
    /// Only Dashboard and Game are disposed here; News and Addons are left to their owner.
    /// </summary>
    public void Dispose()
    {
        _session.UserChanged -= OnUserChanged;
        // Cancel comes before Dispose so the update loop sees the cancellation. Cancelling a
        // disposed source would throw.
        _lifetime.Cancel();
        _lifetime.Dispose();
        Dashboard.Dispose();
        Game.Dispose();
    }

    public async Task InitializeAsync(bool isOffline)
    {
        IsOffline = isOffline;
        // These two are computed from the session and not stored, so their change has to be raised
        // by hand once the session is known.
        OnPropertyChanged(nameof(IsAuthenticated));
        OnPropertyChanged(nameof(DisplayName));
        // Never blocks the startup path: the account bar shows up instantly, the avatar follows.
        _ = LoadAvatarAsync();
        // Runs independently: the detection overlaps the server status check instead of waiting for it.
        Game.InitializeAsync();
        // Independent of the dashboard alert: either one can appear first, per its own response time.
        _ = RunUpdateChecksAsync(_lifetime.Token);
        await Dashboard.InitializeAsync(this, DisplayName);
        // The flag is OR-ed, so a dashboard that reached the server cannot clear an offline state
        // passed in by the caller; it can only set it.
        IsOffline |= Dashboard.IsOffline;
    }

    /// <summary>Jumps to a section by name.</summary>
    public void Open(string? section)
    {
        // Unknown or null section names fall through and do nothing.
        switch (section)
        {
            case LauncherSections.Home:
                ShowHome();
                break;
            case LauncherSections.News:
                ShowNews();
                break;
            case LauncherSections.Addons:
                ShowAddons();
                break;
            case LauncherSections.Settings:
                _navigator.ShowSettings();
                break;
            // The guard sends an anonymous user to sign-in instead of a profile with no account.
            // The order matters: the guarded case must come before the plain "profile" case.
            case LauncherSections.Profile when IsAuthenticated:
                _navigator.ShowProfile();
                break;
            case LauncherSections.Profile:
                _navigator.NavigateToLogin();
                break;
            case LauncherSections.Support:
                _ = OpenSupportAsync();
                break;
            case LauncherSections.Play:
                // Same action the big button runs — install or launch, per detection.
                if (Game.PrimaryCommand.CanExecute(null))
                {
                    Game.PrimaryCommand.Execute(null);
                }
                break;
        }
    }

    /// <summary>Shows the news section with an article already open.</summary>
    public async Task OpenNewsAsync(NewsItemViewModel item)
    {
        ShowNews();
        await News.OpenNewsCommand.ExecuteAsync(item);
    }

    /// <summary>Shows the add-ons section with the detail of the given slug.</summary>
    public async Task OpenAddonAsync(string? slug)
    {
        ShowAddons();
        await Addons.OpenSlugAsync(slug);
    }

    /// <summary>Opens a link exposed by the server through the platform's default browser.</summary>
    public Task OpenLinkAsync(string url) => _urlOpener.OpenExternalAsync(url);

    [RelayCommand]
    private void ShowHome()
    {
        SelectedTab = MainTab.Home;
        CurrentSection = Dashboard;
    }

    [RelayCommand]
    private void ShowNews()
    {
        SelectedTab = MainTab.News;
        CurrentSection = News;
        // The call is not awaited and runs again on every visit. Any guard against loading twice
        // lives in the section itself.
        News.InitializeAsync(IsOffline);
    }

    [RelayCommand]
    private void ShowAddons()
    {
        SelectedTab = MainTab.Addons;
        CurrentSection = Addons;
        Addons.InitializeAsync();
    }

    [RelayCommand]
    private Task OpenSupportAsync() =>
        _urlOpener.OpenExternalAsync(Dashboard.SupportUrl ?? new Uri(_web.BaseUrl, "support").AbsoluteUri);

    [RelayCommand]
    private void OpenSettings() => _navigator.ShowSettings();

    [RelayCommand]
    private void OpenProfile() => _navigator.ShowProfile();

    [RelayCommand]
    private async Task LogoutAsync()
    {
        // Navigation waits until logout finishes, so the login screen never shows while a session
        // is still active.
        await _session.LogoutAsync();
        _navigator.NavigateToLogin();
    }

    [RelayCommand]
    private void SignIn() => _navigator.NavigateToLogin();

    /// <summary>Applies the version downloaded in the background; the app restarts right away.</summary>
    [RelayCommand]
    private void RestartToUpdate() => _updates.ApplyPendingUpdateAndRestart();

    /// <summary>Hides the "restart to update" bar; that version is not offered again this session.</summary>
    [RelayCommand]
    private void DismissUpdate()
    {
        _dismissedUpdate = UpdateReadyVersion;
        UpdateReadyVersion = null;
    }

    /// <summary>
    /// UserChanged may be raised off the UI thread, so the property notification and the avatar
    /// reload are posted to the dispatcher.
    /// </summary>
    private void OnUserChanged(object? sender, EventArgs e) => Dispatcher.UIThread.Post(() =>
    {
        OnPropertyChanged(nameof(IsAuthenticated));
        OnPropertyChanged(nameof(DisplayName));
        _ = LoadAvatarAsync();
    });

    /// <summary>
    /// When the user is signed out, the URL passed is null. The result replaces any previous
    /// avatar, so an avatar loaded earlier does not outlive the account; a load that ends after
    /// the account changed is dropped for the same reason.
    /// </summary>
    private async Task LoadAvatarAsync()
    {
        var url = _session.CurrentUser?.AvatarUrl;
        var avatar = await BitmapLoader.LoadAsync(_imageCache, url);
        if (url == _session.CurrentUser?.AvatarUrl) Avatar = avatar;
    }

    /// <summary>
    /// Checks for a launcher update on a schedule, for as long as the app stays open: an update published
    /// hours after the launcher was started still reaches its users. API failures are never shown — there is
    /// nothing the user can do about them — and simply leave the previously announced version in place.
    /// </summary>
    private async Task RunUpdateChecksAsync(CancellationToken cancellationToken)
    {
        // Each pass waits the full interval before checking, so the first check runs one interval
        // after start, never at startup. Cancelling the lifetime token ends the delay with
        // OperationCanceledException, which leaves the loop.
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                // Freshen the translated catalog first, so the same check also covers wording
                // fixes and translations published on the server.
                await Task.Delay(UpdateCheckInterval, cancellationToken);
                await _languagePacks.RefreshAsync(cancellationToken);

                var latest = await _api.GetLauncherVersionAsync(cancellationToken);
                // While a ready bar is on screen nothing else is downloaded, so the bar keeps
                // the version it announced.
                var ready = UpdateReadyVersion is null && VersionComparer.IsOlderThan(_dismissedUpdate ?? AppInfo.Version, latest.Latest)
                    ? await _updates.DownloadPendingUpdateAsync(cancellationToken)
                    : null;
                // The download can return null even when a newer version exists. The bar then
                // stays hidden and the next pass tries again.
                if (ready is not null)
                {
                    // Property writes must happen on the UI thread, and the flow resumes wherever the
                    // awaited call completed — which can be the download thread.
                    await Dispatcher.UIThread.InvokeAsync(() => UpdateReadyVersion = ready);
                }
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (ApiException e)
            {
                // Only ApiException is caught here. Any other exception ends the loop for good,
                // and because the task is discarded, nothing observes it.
                LogUpdateCheckFailed(_logger, e.Kind);
            }
        }
    }

    [LoggerMessage(Level = LogLevel.Information, Message = "No se pudo comprobar si hay una versión nueva del launcher ({Kind})")]
    private static partial void LogUpdateCheckFailed(ILogger logger, ApiErrorKind kind);
}
