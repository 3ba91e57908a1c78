/*
 * Drives the add-on marketplace screen: it fills several shelves of add-on cards from the
 * catalog's highlight snapshot, runs text searches against the API, and opens a detail view for
 * one add-on. Every shelf is rebuilt wholesale by Fill, and RefreshInstalled then overlays install
 * state read from the selected game directory onto every card and rebuilds the Installed shelf.
 * Searches are stamped with a version counter so that only the latest one may write results,
 * errors or the loading flag. Computed flags such as HasNoResults and HasNoAddons are re-announced
 * by hand whenever their inputs change.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Services;
using Launcher.Core.Addons;
using Launcher.Core.Api;
using Launcher.Core.Auth;
using Launcher.Core.News;
using Launcher.Core.Patching;
using Microsoft.Extensions.Logging;

namespace Launcher.App.ViewModels;

/// <summary>The addon marketplace: featured carousel, curated sections, search and install.</summary>
public sealed partial class AddonsViewModel : ViewModelBase
{
    private readonly ILauncherApiClient _api;
    private readonly IAddonCatalogService _catalog;
    private readonly ISessionService _session;
    private readonly IImageCache _imageCache;
    private readonly IUrlOpener _urlOpener;
    private readonly IAddonInstaller _installer;
    private readonly IGameClientService _clients;
    private readonly IInstalledAddons _installedAddons;
    private readonly ILogger<AddonsViewModel> _logger;
    /// <summary>
    /// Set on the first InitializeAsync so that later visits skip the network reload.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// Incremented by each search and by ClearSearch; a search only applies its outcome if this
    /// still equals the value it captured.
    /// </summary>
    private int _searchVersion;

    public AddonsViewModel(
        ILauncherApiClient api,
        IAddonCatalogService catalog,
        ISessionService session,
        IImageCache imageCache,
        IUrlOpener urlOpener,
        IAddonInstaller installer,
        IGameClientService clients,
        IInstalledAddons installedAddons,
        ILogger<AddonsViewModel> logger)
    {
        _api = api;
        _catalog = catalog;
        _session = session;
        _imageCache = imageCache;
        _urlOpener = urlOpener;
        _installer = installer;
        _clients = clients;
        _installedAddons = installedAddons;
        _logger = logger;

        // SearchResults is mutated in place rather than reassigned, so its count changes must
        // raise HasNoResults explicitly.
        SearchResults.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasNoResults));
    }

    public ObservableCollection<AddonCardViewModel> Featured { get; } = [];

    public ObservableCollection<AddonCardViewModel> MostDownloaded { get; } = [];

    public ObservableCollection<AddonCardViewModel> Newest { get; } = [];

    public ObservableCollection<AddonCardViewModel> TopRated { get; } = [];

    public ObservableCollection<AddonCardViewModel> Top { get; } = [];

    public ObservableCollection<AddonCardViewModel> SearchResults { get; } = [];

    /// <summary>Marketplace add-ons that are currently installed.</summary>
    public ObservableCollection<AddonCardViewModel> Installed { get; } = [];

    public bool HasInstalled => Installed.Count > 0;

    public bool HasFeatured => Featured.Count > 0;

    /// <summary>
    /// More than one featured card means the carousel's previous and next commands have somewhere
    /// to move.
    /// </summary>
    public bool HasManyFeatured => Featured.Count > 1;

    public bool ShowHighlights => !IsSearching;

    public bool HasNoResults => IsSearching && !IsLoading && SearchResults.Count == 0;

    /// <summary>
    /// Being computed, this is re-raised after every reload and whenever IsSearching or IsLoading
    /// changes.
    /// </summary>
    public bool HasNoAddons => !IsSearching && !IsLoading && ErrorMessage is null
        && Top.Count == 0 && Newest.Count == 0 && Featured.Count == 0;

    [ObservableProperty]
    public partial bool IsLoading { get; set; }

    [ObservableProperty]
    public partial string? ErrorMessage { get; set; }

    [ObservableProperty]
    public partial bool IsOffline { get; set; }

    [ObservableProperty]
    public partial string SearchText { get; set; } = string.Empty;

    [ObservableProperty]
    public partial bool IsSearching { get; set; }

    [ObservableProperty]
    public partial int FeaturedIndex { get; set; }

    [ObservableProperty]
    public partial AddonDetailViewModel? SelectedAddon { get; set; }

    /// <summary>Loads the highlights on first visit; later visits only refresh status.</summary>
    public async Task InitializeAsync()
    {
        // The shelves are already populated, so only the installed badges are re-read from disk.
        if (_isInitialized)
        {
            RefreshInstalled();
            return;
        }

        _isInitialized = true;
        await ReloadAsync();
    }

    /// <summary>Opens an add-on directly by slug, using a bare summary when it is not loaded.</summary>
    public async Task OpenSlugAsync(string slug)
    {
        // The shelves are scanned in this order and the first card with a matching slug supplies
        // its data; if none matches, a placeholder built from the slug alone is used.
        var summary = Featured.Concat(Top).Concat(Newest).Concat(MostDownloaded)
            .Concat(TopRated).FirstOrDefault(addon => addon.Slug == slug)?.Dto
            ?? new AddonDto(0, slug, slug, null, null, null, null, null, 0, true, false, 0, null, 0, null);

        await OpenAddonCoreAsync(summary);
    }

    [RelayCommand]
    private async Task ReloadAsync()
    {
        IsLoading = true;
        ErrorMessage = null;

        try
        {
            var snapshot = await _catalog.GetHighlightsAsync();
            var highlights = snapshot.Highlights;

            // Tells the view whether the highlights came from the cache rather than a live
            // response.
            IsOffline = snapshot.IsFromCache;
            Fill(Featured, highlights.Featured);
            Fill(MostDownloaded, highlights.MostDownloaded);
            Fill(Newest, highlights.Newest);
            Fill(TopRated, highlights.TopRated);
            Fill(Top, highlights.Top, ranked: true);
            RefreshInstalled();

            // The featured shelf was just replaced, so an old index could point past its new end.
            FeaturedIndex = 0;
            OnPropertyChanged(nameof(HasFeatured));
            OnPropertyChanged(nameof(HasManyFeatured));
        }
        catch (ApiException exception)
        {
            ErrorMessage = ErrorMessages.For(exception);
        }
        finally
        {
            IsLoading = false;
            OnPropertyChanged(nameof(HasNoAddons));
        }
    }

    [RelayCommand]
    private async Task SearchAsync()
    {
        var term = SearchText.Trim();
        if (term.Length == 0)
        {
            ClearSearch();
            return;
        }

        // Example: searching "a" takes version 1 and then "ab" takes version 2; when "a" returns,
        // 1 differs from 2 and its page is discarded.
        var version = ++_searchVersion;
        IsSearching = true;
        IsLoading = true;
        ErrorMessage = null;

        try
        {
            var page = await _api.GetAddonsAsync(new AddonQuery(1, 30, term));

            if (version == _searchVersion)
            {
                Fill(SearchResults, page.Data);
                RefreshInstalled();
            }
        }
        catch (ApiException exception) when (version == _searchVersion)
        {
            ErrorMessage = ErrorMessages.For(exception);
        }
        finally
        {
            // A superseded search must not clear the loading flag that a newer search still owns.
            if (version == _searchVersion)
                IsLoading = false;
        }
    }

    [RelayCommand]
    private void ClearSearch()
    {
        // Invalidates any search in flight so it cannot repopulate the list after clearing.
        _searchVersion++;
        SearchText = string.Empty;
        SearchResults.Clear();
        IsSearching = false;
        IsLoading = false;
    }

    [RelayCommand]
    private Task OpenAddonAsync(AddonCardViewModel? addon)
        => addon is null ? Task.CompletedTask : OpenAddonCoreAsync(addon.Dto);

    [RelayCommand]
    private void CloseAddon()
    {
        SelectedAddon = null;

        // The detail can have installed or removed an add-on; tiles reflect that on return.
        RefreshInstalled();
    }

    /// <summary>Re-derives the installed list and the per-card state badges from disk.</summary>
    public void RefreshInstalled()
    {
        // The disk is the truth; the loaded catalog supplies their display data.
        var installed = _installedAddons.List(_clients.SelectedInstallDirectory);
        var installedSlugs = installed.ToDictionary(addon => addon.Slug);
        // The same add-on can sit on several shelves, so cards are grouped by slug and the first
        // one's data is kept, in Featured, Top, Newest, MostDownloaded, TopRated and SearchResults
        // order.
        var catalog = AllCards().GroupBy(card => card.Slug)
            .ToDictionary(group => group.Key, group => group.First().Dto);

        Installed.Clear();
        foreach (var addon in installed)
        {
            // An add-on on disk that is missing from the loaded catalog still gets a card, built
            // from its slug, name and version on disk.
            var dto = catalog.GetValueOrDefault(addon.Slug)
                ?? new AddonDto(0, addon.Slug, addon.Name, null, null, null, addon.Version, null, 0, true, false, 0, null, 0, null);

            var card = new AddonCardViewModel(dto);
            card.ApplyInstalled(addon);
            Installed.Add(card);
            // The image load is started but not awaited, so the list fills at once.
            card.LoadImageAsync(_imageCache);
        }

        // Tiles stay available in other shelves; the install state follows from disk.
        foreach (var card in AllCards())
            card.ApplyInstalled(installedSlugs.GetValueOrDefault(card.Slug));

        OnPropertyChanged(nameof(HasInstalled));
    }

    private IEnumerable<AddonCardViewModel> AllCards()
        => Featured.Concat(Top).Concat(Newest).Concat(MostDownloaded).Concat(TopRated).Concat(SearchResults);

    [RelayCommand]
    private void PreviousFeatured()
        => FeaturedIndex = Featured.Count == 0 ? 0 : (FeaturedIndex - 1 + Featured.Count) % Featured.Count;

    [RelayCommand]
    private void NextFeatured()
        => FeaturedIndex = Featured.Count == 0 ? 0 : (FeaturedIndex + 1) % Featured.Count;

    private async Task OpenAddonCoreAsync(AddonDto summary)
    {
        // A fresh detail view model is created on every open, so no state carries over between
        // add-ons.
        var detail = new AddonDetailViewModel(summary, _api, _catalog, _session, _imageCache, _urlOpener, _installer, _clients, _installedAddons, _logger);
        // Assigned before loading so the detail view appears immediately while its data arrives.
        SelectedAddon = detail;
        await detail.LoadAsync();
    }

    private void Fill(ObservableCollection<AddonCardViewModel> target, IReadOnlyList<AddonDto> addons, bool ranked = false)
    {
        target.Clear();

        for (var index = 0; index < addons.Count; index++)
        {
            // Only the ranked Top shelf gets 1-based positions; every other card gets 0.
            var card = new AddonCardViewModel(addons[index], ranked ? index + 1 : 0);
            target.Add(card);
            card.LoadImageAsync(_imageCache);
        }
    }

    partial void OnIsSearchingChanged(bool value)
    {
        // These computed properties all read IsSearching, so they are raised here.
        OnPropertyChanged(nameof(ShowHighlights));
        OnPropertyChanged(nameof(HasNoResults));
        OnPropertyChanged(nameof(HasNoAddons));
    }

    partial void OnIsLoadingChanged(bool value)
    {
        // Loading hides both empty-state messages, so both are recomputed.
        OnPropertyChanged(nameof(HasNoResults));
        OnPropertyChanged(nameof(HasNoAddons));
    }
}
