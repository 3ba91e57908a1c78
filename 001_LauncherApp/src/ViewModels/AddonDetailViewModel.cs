/*
 * Shows one addon's detail page and drives its download, its install record and its uninstall. The
 * constructor takes a catalog summary, reads the selected game client and install directory once,
 * and looks up any existing install. LoadAsync then swaps the summary for the full detail from the
 * catalog, which may come from cache, and loads the cover and screenshots. DownloadAsync asks the
 * API to prepare the download, passes the result to the installer, and then records the install,
 * reports a saved file or opens the location externally, depending on the outcome. Nearly all
 * displayed text is computed from `_addon` and `_installed`, so every place that replaces either
 * must raise the dependent property names by hand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.App.Services;
using Launcher.Core.Addons;
using Launcher.Core.Api;
using Launcher.Core.Auth;
using Launcher.Core.News;
using Launcher.Core.Patching;
using Launcher.Core.Text;
using Microsoft.Extensions.Logging;

namespace Launcher.App.ViewModels;

/// <summary>
/// Ficha de un addon: datos, capturas, changelogs y la descarga.
/// <para>
/// La descarga ocurre en dos pasos para parecerse a la descarga de la web: prime
/// la compra gratis del usuario y le pide a la API un enlace efímero, y de ahí
/// solo baja, <b>sin pasar otra vez por la API</b>. Como el enlace lo emite la
/// propia API, la descarga también funciona en el fallback de «actual»: no
/// depende de que conozcamos el sitio de la partida instalada.
/// </para>
/// </summary>
public sealed partial class AddonDetailViewModel : ViewModelBase
{
    private readonly ILauncherApiClient _api;
    private readonly IAddonCatalogService _catalog;
    private readonly ISessionService _session;
    private readonly IImageCache _imageCache;
    private readonly IUrlOpener _urlOpener;
    private readonly IAddonInstaller _installer;
    private readonly IInstalledAddons _installedAddons;
    private readonly ILogger _logger;
    /// <summary>
    /// The client and directory are captured once in the constructor, so a later change of
    /// selection is not seen by this instance.
    /// </summary>
    private readonly GameClientDto? _client;
    private readonly string? _gameDirectory;
    /// <summary>
    /// The record is replaced rather than mutated, first by LoadAsync and then with a `with` copy
    /// after a download; computed properties read it on every access.
    /// </summary>
    private AddonDto _addon;
    /// <summary>
    /// Null means the install store has no entry for this slug in `_gameDirectory`.
    /// </summary>
    private InstalledAddon? _installed;

    /// <summary>
    /// When true, the view asks for confirmation; ConfirmUninstall or CancelUninstall clears it.
    /// </summary>
    [ObservableProperty] private bool _isConfirmingUninstall;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasCover))]
    private Bitmap? _cover;

    [ObservableProperty] private bool _isLoading;

    /// <summary>
    /// CanDownload, the command's CanExecute, depends on IsDownloading, so the command is
    /// re-queried whenever this flag changes.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(DownloadCommand))]
    private bool _isDownloading;

    [ObservableProperty] private double _downloadProgress;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private string? _resultMessage;
    [ObservableProperty] private string? _resultFolder;
    [ObservableProperty] private bool _isOffline;

    public ObservableCollection<Bitmap> Screenshots { get; } = new();

    public AddonDetailViewModel(AddonDto summary, ILauncherApiClient api,
        IAddonCatalogService catalog, ISessionService session, IImageCache imageCache,
        IUrlOpener urlOpener, IAddonInstaller installer, IGameClientService clients,
        IInstalledAddons installedAddons, ILogger logger)
    {
        _addon = summary;
        _api = api;
        _catalog = catalog;
        _session = session;
        _imageCache = imageCache;
        _urlOpener = urlOpener;
        _installer = installer;
        _installedAddons = installedAddons;
        _logger = logger;
        _client = clients.Selected;
        _gameDirectory = clients.SelectedInstallDirectory;
        _installed = installedAddons.Find(_gameDirectory, summary.Slug);
    }

    /// <summary>
    /// A new list is built on every access, and HasChangelogs builds it again; a null title becomes
    /// an empty string.
    /// </summary>
    public IReadOnlyList<ChangelogEntry> Changelogs => (_addon.Changelogs ?? Array.Empty<AddonChangelogDto>())
        .Select(entry => new ChangelogEntry(entry.Title ?? string.Empty, entry.Description, entry.Date))
        .ToList();

    public string Name => _addon.Name;
    public string Slug => _addon.Slug;
    public string? ShortDescription => _addon.ShortDescription;
    public string? CategoryName => _addon.Category?.Name;
    public bool HasCategory => !string.IsNullOrWhiteSpace(CategoryName);

    public string? VersionText => string.IsNullOrWhiteSpace(_addon.Version)
        ? null
        : Localizer.Instance.Format("Addons_Version", _addon.Version!);

    public string? AuthorText => string.IsNullOrWhiteSpace(_addon.Author)
        ? null
        : Localizer.Instance.Format("Addons_Author", _addon.Author!);

    public string Description
    {
        get
        {
            var plain = HtmlText.ToPlainText(_addon.DescriptionHtml);
            // An empty plain-text rendering of the HTML falls back to the short description, then
            // to an empty string.
            return plain is { Length: > 0 } ? plain : _addon.ShortDescription ?? string.Empty;
        }
    }

    public string Compatibility => HtmlText.ToPlainText(_addon.CompatibilityHtml);
    public bool HasCompatibility => Compatibility.Length > 0;
    public bool HasChangelogs => Changelogs.Count > 0;
    public bool HasScreenshots => Screenshots.Count > 0;
    public bool HasCover => Cover is not null;

    public string DownloadsText => Localizer.Instance.Format("Addons_Downloads",
        _addon.DownloadsCount.ToString("N0", Localizer.Instance.Culture));

    public string Stars => Star.Render(_addon.RatingAverage);

    /// <summary>Media y número de valoraciones, o que aún no está valorado.</summary>
    public string RatingText => _addon.RatingAverage is { } average && _addon.RatingsCount > 0
        ? $"{average.ToString("0.0", Localizer.Instance.Culture)} · {Localizer.Instance.Format("Addons_Ratings", _addon.RatingsCount)}"
        : Localizer.Instance["Addons_NoRatings"];

    public string? UserRatingText => _addon.UserRating is { } rating
        ? Localizer.Instance.Format("Addons_YourRating", rating)
        : null;

    public string PriceText => _addon.IsFree
        ? Localizer.Instance["Addons_Free"]
        : Localizer.Instance.Format("Addons_Price",
            _addon.Price.ToString("N0", Localizer.Instance.Culture));

    /// <summary>
    /// Acquired is nullable, and only an explicit true counts as acquired.
    /// </summary>
    public bool IsAcquired => _addon.Acquired == true;
    public bool IsAuthenticated => _session.IsAuthenticated;
    /// <summary>
    /// Only an explicit false hides the download; a null value counts as available.
    /// </summary>
    public bool HasDownload => _addon.HasDownload != false;

    /// <summary>
    /// A signed-in user with a free addon can download while idle; for a paid addon, Acquired must
    /// be true.
    /// </summary>
    public bool CanDownload => IsAuthenticated && HasDownload
        && (_addon.IsFree || IsAcquired) && !IsDownloading;

    /// <summary>Los de pago que aún no se han comprado se compran en la web.</summary>
    public bool MustBuyOnWeb => !_addon.IsFree && !IsAcquired;

    public bool ShowSignInHint => !IsAuthenticated && HasDownload;
    public bool ShowNoDownloadHint => !HasDownload;
    public bool HasResultFolder => !string.IsNullOrEmpty(ResultFolder);

    public bool IsInstalled => _installed is not null;

    /// <summary>
    /// Any textual difference counts as an update, with no ordering, so "1.9" installed against
    /// "1.10" also returns true. An empty installed version never reports one.
    /// </summary>
    public bool HasUpdate => _installed?.Version is { Length: > 0 } installedVersion
        && !string.IsNullOrWhiteSpace(_addon.Version)
        && installedVersion != _addon.Version;

    public string? InstalledText
    {
        get
        {
            if (_installed is null)
            {
                return null;
            }

            // A fallback client, or no client at all, shows the generic game-folder label instead
            // of a client name.
            var where = _client is { IsFallback: false }
                ? _client.Name
                : Localizer.Instance["Addons_GameFolder"];
            return string.IsNullOrWhiteSpace(_installed.Version)
                ? Localizer.Instance.Format("Addons_InstalledIn", where)
                : Localizer.Instance.Format("Addons_InstalledInVersion", where, _installed.Version!);
        }
    }

    /// <summary>
    /// If installed, the button reads as update when versions differ, otherwise as reinstall.
    /// </summary>
    public string DownloadText => _installed is not null
        ? HasUpdate
            ? Localizer.Instance.Format("Addons_Update", _addon.Version!)
            : Localizer.Instance["Addons_Reinstall"]
        : Localizer.Instance["Addons_Download"];

    public bool CanUninstall => IsInstalled && !IsDownloading;

    public async Task LoadAsync()
    {
        IsLoading = true;
        // The cover load is started without being awaited, so it runs alongside the detail request
        // and uses the summary's cover URL.
        _ = LoadCoverAsync();
        try
        {
            var result = await _catalog.GetDetailAsync(_addon.Slug);
            _addon = result.Addon;
            IsOffline = result.IsFromCache;
            // An empty name raises a change for every property, because all the computed ones
            // depend on the replaced record.
            OnPropertyChanged(string.Empty);
            // The command's CanExecute is not a property, so it is refreshed by hand.
            DownloadCommand.NotifyCanExecuteChanged();
            // Screenshots wait for the detail, since their URLs come from it.
            await LoadScreenshotsAsync();
        }
        catch (ApiException error)
        {
            ErrorMessage = ErrorMessages.For(error);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// CanDownload and CanUninstall are computed, so their change must be raised here.
    /// </summary>
    partial void OnIsDownloadingChanged(bool value)
    {
        OnPropertyChanged(nameof(CanDownload));
        OnPropertyChanged(nameof(CanUninstall));
    }

    partial void OnResultFolderChanged(string? value) => OnPropertyChanged(nameof(HasResultFolder));

    [RelayCommand(CanExecute = nameof(CanDownload))]
    private async Task DownloadAsync()
    {
        // Clears the messages left by any earlier action before starting.
        ResultMessage = ResultFolder = ErrorMessage = null;
        IsDownloading = true;
        DownloadProgress = 0;

        try
        {
            // Primero la API: el enlace lo emite ella, así que el fallback
            // y los sitios secundarios salen por el mismo camino.
            var result = await _api.PrepareAddonDownloadAsync(_addon.Slug);
            // Once the API has prepared the download, the addon is treated as acquired locally,
            // and the server's downloads count replaces the shown one; the three properties
            // derived from these fields are raised by hand.
            _addon = _addon with { Acquired = true, DownloadsCount = result.DownloadsCount };
            OnPropertyChanged(nameof(DownloadsText));
            OnPropertyChanged(nameof(IsAcquired));
            OnPropertyChanged(nameof(MustBuyOnWeb));

            // Progress<T> posts reports to the context it was created on, so DownloadProgress is
            // updated from there.
            var progress = new Progress<double>(value => DownloadProgress = value);
            // Null when there is no usable game directory; the installer receives that null and
            // the install is then not recorded.
            var gameDirectory = GameDirectory();

            var installResult = await _installer.InstallAsync(result, _addon.Slug, gameDirectory, progress);
            switch (installResult.Outcome)
            {
                case AddonInstallOutcome.Installed:
                    // Lists the installed folders joined by commas, or the addon name when none
                    // were reported.
                    ResultMessage = Localizer.Instance.Format("Addons_Installed", installResult.Folders.Count > 0
                        ? string.Join(", ", installResult.Folders)
                        : _addon.Name);
                    ResultFolder = installResult.Location;
                    // Sin partida elegida (o sin carpetas reconocidas) no hay
                    // nada que registrar ni que actualizar.
                    if (gameDirectory is not null && installResult.Folders.Count > 0)
                    {
                        // Stores the catalog version, which HasUpdate later compares against newer
                        // catalog data.
                        _installed = new InstalledAddon(_addon.Slug, _addon.Name,
                            _addon.Version, installResult.Folders, DateTimeOffset.UtcNow);
                        _installedAddons.Record(gameDirectory, _installed);
                        NotifyInstalledChanged();
                    }
                    break;

                case AddonInstallOutcome.Saved:
                    ResultMessage = Localizer.Instance.Format("Addons_Saved", installResult.Location);
                    // For a saved file, Location is a file path, so the folder to open is its
                    // parent directory.
                    ResultFolder = Path.GetDirectoryName(installResult.Location);
                    break;

                default:
                    // Any other outcome treats Location as a URL to open externally.
                    await _urlOpener.OpenExternalAsync(installResult.Location);
                    ResultMessage = Localizer.Instance["Addons_OpenedInBrowser"];
                    break;
            }
        }
        catch (ApiException error) when (error.Kind == ApiErrorKind.Network)
        {
            ErrorMessage = Localizer.Instance["Addons_DownloadNeedsConnection"];
        }
        catch (ApiException error)
        {
            ErrorMessage = ErrorMessages.For(error);
        }
        catch (Exception error) when (error is AddonInstallException or HttpRequestException
            or IOException or UnauthorizedAccessException or InvalidDataException or TaskCanceledException)
        {
            // Todo lo demás ya está mapeado a su mensaje en mano. Lo que
            // queda fuera es la descarga del archivo o el descomprimido:
            // sin red, el antivirus o la carpeta de juego sin permiso.
            LogDownloadFailed(_logger, _addon.Slug, error);
            // Only installer exceptions append their own message; other failures show the generic
            // text.
            ErrorMessage = error is AddonInstallException
                ? $"{Localizer.Instance["Addons_DownloadFailed"]} {error.Message}"
                : Localizer.Instance["Addons_DownloadFailed"];
        }
        finally
        {
            // Resetting the flag re-enables the command and raises CanDownload and CanUninstall
            // through OnIsDownloadingChanged.
            IsDownloading = false;
        }
    }

    /// <summary>
    /// Pide confirmación antes de borrar los archivos del addon.
    /// </summary>
    [RelayCommand]
    private void Uninstall()
    {
        // Clears the previous results so that the confirmation prompt appears alone.
        ResultMessage = ResultFolder = ErrorMessage = null;
        IsConfirmingUninstall = true;
    }

    [RelayCommand]
    private void CancelUninstall() => IsConfirmingUninstall = false;

    [RelayCommand]
    private void ConfirmUninstall()
    {
        IsConfirmingUninstall = false;
        var result = _installedAddons.Uninstall(_gameDirectory, _addon.Slug);
        // The entry is looked up again rather than cleared, so the shown state matches whatever
        // the store kept after a partial uninstall.
        _installed = _installedAddons.Find(_gameDirectory, _addon.Slug);
        NotifyInstalledChanged();

        // Any entries that could not be removed are listed, and the success message is skipped.
        if (result.Failed.Count > 0)
        {
            ErrorMessage = Localizer.Instance.Format("Addons_UninstallFailed", string.Join(", ", result.Failed));
            return;
        }
        ResultMessage = Localizer.Instance.Format("Addons_Uninstalled", _addon.Name);
    }

    [RelayCommand]
    private Task OpenOnWebAsync() => _urlOpener.OpenTrustedAsync(_addon.WebUrl);

    [RelayCommand]
    private Task OpenResultFolderAsync() => ResultFolder is not null
        ? _urlOpener.OpenFolderAsync(ResultFolder)
        : Task.CompletedTask;

    /// <returns>La partida si existe, no vacía; si no, <c>null</c>.</returns>
    private string? GameDirectory()
    {
        var directory = _gameDirectory;
        try
        {
            // Directory.Exists returns false for null; an existing but empty directory also yields
            // null, so at least one entry is required.
            return Directory.Exists(directory) && Directory.EnumerateFileSystemEntries(directory).Any()
                ? directory
                : null;
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    /// <summary>
    /// Raises every property that depends on `_installed`; call it after each change to that field.
    /// </summary>
    private void NotifyInstalledChanged()
    {
        OnPropertyChanged(nameof(IsInstalled));
        OnPropertyChanged(nameof(HasUpdate));
        OnPropertyChanged(nameof(InstalledText));
        OnPropertyChanged(nameof(DownloadText));
        OnPropertyChanged(nameof(CanUninstall));
    }

    private async Task LoadCoverAsync()
    {
        // Loads the cover only once, so a repeated LoadAsync keeps the bitmap that is already
        // loaded.
        if (Cover is null)
        {
            Cover = await BitmapLoader.LoadAsync(_imageCache, _addon.CoverUrl);
        }
    }

    /// <summary>Como máximo unas pocas capturas: son imágenes en el panel.</summary>
    private async Task LoadScreenshotsAsync()
    {
        // Clearing first keeps a repeated load from duplicating images.
        Screenshots.Clear();
        // At most eight URLs are tried, and images that fail to load are skipped, so fewer than
        // eight may appear.
        foreach (var url in (_addon.Images ?? Array.Empty<string>()).Take(8))
        {
            var bitmap = await BitmapLoader.LoadAsync(_imageCache, url);
            if (bitmap is not null)
            {
                Screenshots.Add(bitmap);
            }
        }
        // The collection is not observed for this flag, so it is raised once after loading.
        OnPropertyChanged(nameof(HasScreenshots));
    }

    /// <summary>
    /// The logging source generator fills in this partial method from the attribute's level and
    /// message template.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo descargar el addon {Slug}")]
    private static partial void LogDownloadFailed(ILogger logger, string slug, Exception exception);
}
