using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.App.Services;
using Launcher.Core.Api;
using Launcher.Core.News;
using Microsoft.Extensions.Logging;

namespace Launcher.App.ViewModels;

/// <summary>Home section: featured slider, category-filtered paginated news list and
/// offline cached-data fallback.</summary>
public sealed partial class NewsViewModel : ViewModelBase
{
    private const int FeaturedCount = 5;

    private readonly INewsService _news;
    private readonly IImageCache _imageCache;
    private readonly IUrlOpener _urlOpener;
    private readonly ILogger<NewsViewModel> _logger;

    private int _currentPage;
    private int _lastPage;
    private int _loadVersion;
    private bool _isPopulatingCategories;
    private bool _isInitialized;

    [ObservableProperty]
    private bool _isOffline;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoadMoreCommand))]
    private bool _canLoadMore;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private CategoryOption? _selectedCategory;

    [ObservableProperty]
    private NewsDetailViewModel? _selectedNews;

    public ObservableCollection<CategoryOption> Categories { get; } = [];

    public ObservableCollection<NewsItemViewModel> Featured { get; } = [];

    public ObservableCollection<NewsItemViewModel> News { get; } = [];

    public NewsViewModel(
        INewsService news,
        IImageCache imageCache,
        IUrlOpener urlOpener,
        ILogger<NewsViewModel> logger)
    {
        _news = news;
        _imageCache = imageCache;
        _urlOpener = urlOpener;
        _logger = logger;

        // The emptiness flags are computed from the collection counts, so refresh them
        // on every collection change.
        Featured.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasFeatured));
        Categories.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasCategories));
        News.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasNoNews));
    }

    public bool HasFeatured => Featured.Count > 0;

    /// <summary>
    /// The first entry is always the "all" option, so the selector only counts as having categories
    /// when at least one real category follows it.
    /// </summary>
    public bool HasCategories => Categories.Count > 1;

    // True only once a load has finished empty — not while loading and not while an
    // error message (which already serves as the load's outcome) is shown.
    public bool HasNoNews => !IsLoading && News.Count == 0 && ErrorMessage is null;

    /// <summary>Sets the starting offline state and loads the section data once; later
    /// calls are no-ops.</summary>
    public async Task InitializeAsync(bool isOffline)
    {
        // Later calls return here, leaving the existing data and offline state unchanged.
        if (_isInitialized)
        {
            return;
        }

        _isInitialized = true;
        IsOffline = isOffline;

        // Skipped while offline: these calls would only add failing requests.
        if (!isOffline)
        {
            // Not awaited, so the main list does not wait for the slider or the category list.
            _ = LoadFeaturedAsync();
            _ = LoadCategoriesAsync();
        }

        await ReloadAsync();
    }

    [RelayCommand]
    private async Task ReloadAsync()
    {
        // Page 0 with last page 1 marks "nothing loaded", which keeps CanLoadMore false if this
        // first load fails.
        _currentPage = 0;
        _lastPage = 1;
        News.Clear();
        await LoadPageAsync(1);
    }

    [RelayCommand(CanExecute = nameof(CanLoadMore))]
    private Task LoadMoreAsync() => LoadPageAsync(_currentPage + 1);

    [RelayCommand]
    private async Task OpenNewsAsync(NewsItemViewModel? item)
    {
        if (item is null)
        {
            return;
        }

        var detail = new NewsDetailViewModel(item, _news, _imageCache, _urlOpener);
        // The detail view is shown right away and fills in as its content loads.
        SelectedNews = detail;
        await detail.LoadAsync();
    }

    [RelayCommand]
    private void CloseNews() => SelectedNews = null;

    private async Task LoadPageAsync(int page)
    {
        // Each load takes a new version number, so a reload or category change that starts while
        // this one is awaiting makes this load stale.
        var loadVersion = ++_loadVersion;

        // The loading indicator stays up for the whole load.
        IsLoading = true;
        ErrorMessage = null;
        try
        {
            // Nine items per page; the category filter is read when the request is built, so a
            // later change affects only later loads.
            var query = new NewsQuery(page, NewsService.PageSize, SelectedCategory?.Slug);
            var result = await _news.GetPageAsync(query);

            // A stale result is dropped so it cannot append old-page or old-category items to a
            // list that a newer reload has already cleared.
            if (loadVersion != _loadVersion)
            {
                return;
            }

            // The flag is only ever raised here, never cleared: one cached page keeps the section
            // offline, and a later live page does not switch it back.
            IsOffline |= result.IsFromCache;
            _currentPage = result.Page.Meta.CurrentPage;
            _lastPage = result.Page.Meta.LastPage;

            foreach (var dto in result.Page.Data)
            {
                var item = new NewsItemViewModel(dto);
                News.Add(item);
                // Images load in the background; items appear before their pictures.
                _ = item.LoadImageAsync(_imageCache);
            }
        }
        catch (ApiException exception) when (loadVersion == _loadVersion)
        {
            ErrorMessage = ErrorMessages.For(exception);
        }
        catch (Exception exception) when (loadVersion == _loadVersion)
        {
            LogUnexpected(_logger, exception);
            ErrorMessage = Localizer.Instance["Error_Unexpected"];
        }
        catch (Exception) when (loadVersion != _loadVersion)
        {
            // A stale load's failure is dropped like its result; the newer load reports its own.
        }
        finally
        {
            // Only operations belonging to the still-current load may touch the shared
            // state: this task's finally runs after any newer reload already reset it.
            if (loadVersion == _loadVersion)
            {
                IsLoading = false;
                // A page number of 0 means no page has arrived yet, so paging stays off until the
                // first success; with page 2 of 3 loaded it is on, with page 3 of 3 it is off.
                CanLoadMore = !IsOffline && _currentPage > 0 && _currentPage < _lastPage;
                OnPropertyChanged(nameof(HasNoNews));
            }
        }
    }

    private async Task LoadFeaturedAsync()
    {
        try
        {
            var result = await _news.GetPageAsync(new NewsQuery(
                Page: 1,
                PerPage: FeaturedCount,
                Featured: true));

            foreach (var dto in result.Page.Data)
            {
                var item = new NewsItemViewModel(dto);
                Featured.Add(item);
                _ = item.LoadImageAsync(_imageCache);
            }
        }
        catch (ApiException)
        {
            // The featured slider is optional; the main list shows the actual failure.
        }
    }

    private async Task LoadCategoriesAsync()
    {
        try
        {
            var categories = await _news.GetCategoriesAsync();
            // A null slug is passed through as the query's category, so this entry requests the
            // unfiltered feed.
            var allOption = new CategoryOption(null, Localizer.Instance["Home_AllCategories"]);
            // The "all" option is added before the real categories so it always sits first in the
            // list.
            Categories.Add(allOption);

            foreach (var category in categories)
            {
                Categories.Add(new CategoryOption(category.Slug, category.Name));
            }

            // The guard is set only around the initial assignment, so that change triggers no
            // reload; the finally block clears it even when the fetch throws.
            _isPopulatingCategories = true;
            SelectedCategory = allOption;
        }
        catch (ApiException)
        {
            // Category filtering degrades to the unfiltered feed; the list reports it.
        }
        finally
        {
            _isPopulatingCategories = false;
        }
    }

    // Assigning the initial category during LoadCategoriesAsync must not run a second,
    // unfiltered load.
    partial void OnSelectedCategoryChanged(CategoryOption? value)
    {
        if (!_isPopulatingCategories)
        {
            _ = ReloadAsync();
        }
    }

    partial void OnIsLoadingChanged(bool value) => OnPropertyChanged(nameof(HasNoNews));

    partial void OnErrorMessageChanged(string? value) => OnPropertyChanged(nameof(HasNoNews));

    [LoggerMessage(Level = LogLevel.Error, Message = "Error inesperado cargando noticias")]
    private static partial void LogUnexpected(ILogger logger, Exception exception);
}
