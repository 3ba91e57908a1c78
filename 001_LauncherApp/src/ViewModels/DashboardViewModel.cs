/*
 * Drives the home dashboard. InitializeAsync must run first because refreshes do nothing until a
 * navigator is set. It awaits one load, then starts a background loop that waits RefreshInterval
 * and refreshes again on the UI thread until Dispose cancels it. Each refresh reads the home
 * service. When the service has no sections, or fails with a network or server error while nothing
 * is shown, it builds default sections from the latest news. IsEmpty is derived from the sections,
 * loading and error state, and is re-announced whenever any of them changes.
 */
using System.Collections.ObjectModel;
using System.Threading;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.Core.Api;
using Launcher.Core.Home;
using Launcher.Core.News;
using Microsoft.Extensions.Logging;

namespace Launcher.App.ViewModels;

public sealed partial class DashboardViewModel : ViewModelBase, IDisposable
{
    internal const int DefaultNewsCount = 3;

    private readonly IHomeService _home;
    private readonly INewsService _news;
    private readonly IImageCache _imageCache;
    private readonly ILogger<DashboardViewModel> _logger;
    /// <summary>
    /// Last default news shown. Starting empty means the first non-empty fetch counts as a change.
    /// </summary>
    private IReadOnlyList<NewsItemDto> _defaultNews = [];
    /// <summary>
    /// Non-null once initialized, which stops a second loop from starting. Dispose cancels it and
    /// clears it.
    /// </summary>
    private CancellationTokenSource? _refreshLoop;
    private ISectionNavigator? _navigator;

    public ObservableCollection<HomeSectionViewModel> Sections { get; } = [];

    /// <summary>
    /// Read on every loop pass, so an interval from the server applies from the next wait onward.
    /// </summary>
    public TimeSpan RefreshInterval { get; private set; } = TimeSpan.FromSeconds(60);

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _isOffline;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private string? _greeting;

    [ObservableProperty]
    private string? _supportUrl;

    public DashboardViewModel(
        IHomeService home,
        INewsService news,
        IImageCache imageCache,
        ILogger<DashboardViewModel> logger)
    {
        _home = home;
        _news = news;
        _imageCache = imageCache;
        _logger = logger;
        // IsEmpty depends on Sections.Count, so every collection change must raise its
        // notification.
        Sections.CollectionChanged += (_, _) => OnPropertyChanged(nameof(IsEmpty));
    }

    /// <summary>
    /// Estado vacío definitivo: sin contenido, sin petición en curso y sin error pendiente.
    /// </summary>
    public bool IsEmpty => !IsLoading && Sections.Count == 0 && ErrorMessage is null;

    partial void OnIsLoadingChanged(bool value) => OnPropertyChanged(nameof(IsEmpty));

    partial void OnErrorMessageChanged(string? value) => OnPropertyChanged(nameof(IsEmpty));

    /// <summary>
    /// Cancelling interrupts the loop's delay. A second call does nothing because the field is
    /// cleared.
    /// </summary>
    public void Dispose()
    {
        _refreshLoop?.Cancel();
        _refreshLoop?.Dispose();
        _refreshLoop = null;
    }

    /// <summary>
    /// The navigator and greeting are updated on every call, but only the first call loads data and
    /// starts the loop.
    /// </summary>
    public async Task InitializeAsync(ISectionNavigator navigator, string? displayName)
    {
        _navigator = navigator;
        Greeting = string.IsNullOrWhiteSpace(displayName)
            ? Localizer.Instance["Dashboard_WelcomeGuest"]
            : Localizer.Instance.Format("Dashboard_Welcome", displayName);

        if (_refreshLoop is not null)
        {
            return;
        }

        _refreshLoop = new CancellationTokenSource();
        // The token is taken first: Dispose may clear _refreshLoop while the first load runs.
        var token = _refreshLoop.Token;
        await RefreshAsync();
        // Started without awaiting, because the loop catches and logs its own failures.
        _ = RunRefreshLoopAsync(token);
    }

    [RelayCommand]
    private async Task RefreshAsync()
    {
        if (_navigator is null)
        {
            return;
        }

        // The spinner appears only when nothing is displayed, so background refreshes keep the
        // current cards visible.
        IsLoading = Sections.Count == 0;
        try
        {
            try
            {
                var result = await _home.GetAsync();
                RefreshInterval = result.RefreshInterval;
                // A missing support URL in the response keeps the previous one.
                SupportUrl = result.SupportUrl ?? SupportUrl;
                IsOffline = result.IsFromCache;
                ErrorMessage = null;
                // Default news is fetched only when the home response has no sections, because &&
                // skips the call otherwise.
                var newsChanged = result.Sections.Count == 0 && await RefreshDefaultNewsAsync();
                if (result.Changed || newsChanged || Sections.Count == 0)
                {
                    Rebuild(result.Sections);
                }
            }
            catch (ApiException exception)
            {
                // Once content is shown, errors are ignored and the existing sections and offline
                // flag stay as they are.
                if (Sections.Count == 0)
                {
                    // Network and server failures show offline default sections built from
                    // whatever news is available, which may be none, instead of an error message.
                    if (exception.Kind is ApiErrorKind.Network or ApiErrorKind.Server)
                    {
                        IsOffline = true;
                        await RefreshDefaultNewsAsync();
                        Rebuild([]);
                        return;
                    }
                    ErrorMessage = ErrorMessages.For(exception);
                }
            }
        }
        finally
        {
            // Clears the spinner on every path, including the early return in the catch.
            IsLoading = false;
        }
    }

    private async Task<bool> RefreshDefaultNewsAsync()
    {
        try
        {
            var response = await _news.GetPageAsync(new NewsQuery(1, NewsService.PageSize));
            var latest = response.Page.Data.Take(DefaultNewsCount).ToList();
            // Compares the key tuples element by element. Same ids with one changed title compare
            // unequal and return true.
            if (latest.Select(ChangeKey).SequenceEqual(_defaultNews.Select(ChangeKey)))
            {
                return false;
            }

            _defaultNews = latest;
            return true;
        }
        catch (ApiException exception)
        {
            // A failed fetch counts as unchanged, so the previous defaults stay in place.
            LogNewsFailed(_logger, exception.Kind);
            return false;
        }
    }

    /// <summary>
    /// Categories are joined with '|' and null categories give an empty string, so only the names
    /// decide whether categories changed.
    /// </summary>
    private static (long Id, string Title, string Excerpt, string ImageUrl, bool Featured, DateTimeOffset? PublishedAt, string Categories) ChangeKey(NewsItemDto news) =>
        (news.Id,
         news.Title,
         news.Excerpt,
         news.ImageUrl,
         news.Featured,
         news.PublishedAt,
         string.Join('|', news.Categories?.Select(category => category.Name) ?? []));

    /// <summary>
    /// Sections whose view model is empty are dropped. Image loading starts only after a card has
    /// been added.
    /// </summary>
    private void Rebuild(IReadOnlyList<HomeSection> sections)
    {
        var displaySections = sections.Count > 0
            ? sections
            : HomeSectionFactory.DefaultSections(_defaultNews);
        Sections.Clear();
        foreach (var section in displaySections)
        {
            var viewModel = HomeSectionFactory.Create(section, _navigator);
            if (!viewModel.IsEmpty)
            {
                Sections.Add(viewModel);
                viewModel.LoadImages(_imageCache);
            }
        }
    }

    private async Task RunRefreshLoopAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                // Cancelling during the delay throws OperationCanceledException, which ends the
                // loop.
                await Task.Delay(RefreshInterval, cancellationToken);
                // RefreshAsync changes bound properties and the collection, so it runs on the UI
                // thread.
                await Dispatcher.UIThread.InvokeAsync(RefreshAsync);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception exception) when (exception is not OperationCanceledException)
            {
                // Any other failure is logged and the loop keeps running.
                LogRefreshFailed(_logger, exception);
            }
        }
    }

    [LoggerMessage(Level = LogLevel.Warning, Message = "Error refrescando la portada")]
    private static partial void LogRefreshFailed(ILogger logger, Exception exception);

    [LoggerMessage(Level = LogLevel.Information, Message = "No se pudieron cargar las últimas noticias de la portada ({Kind})")]
    private static partial void LogNewsFailed(ILogger logger, ApiErrorKind kind);
}
