using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Launcher.App.Localization;
using Launcher.Core.Addons;
using Launcher.Core.Api;
using Launcher.Core.News;
using System.Globalization;

namespace Launcher.App.ViewModels;

/// <summary>One addon tile on the browse grid. <see cref="ApplyInstalled"/> flips the install badge
/// when the view knows the addon is on disk — the browse and the local list are two separate fetches.</summary>
public sealed partial class AddonCardViewModel : ViewModelBase
{
    /// <summary>
    /// Cover changes must re-raise HasCover so the placeholder hides once the bitmap arrives.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasCover))]
    private Bitmap? _cover;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallBadgeText))]
    private bool _isInstalled;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(InstallBadgeText))]
    private bool _hasUpdate;

    public AddonCardViewModel(AddonDto addon, int rank = 0)
    {
        Dto = addon;
        Rank = rank;
    }

    public AddonDto Dto { get; }

    /// <summary>Drives the accent chip: "Update" wins over "Installed" — an update is the more useful nudge.</summary>
    public string InstallBadgeText => Localizer.Instance[HasUpdate ? "Addons_UpdateAvailable" : "Addons_InstalledChip"];

    public void ApplyInstalled(InstalledAddon? installed)
    {
        IsInstalled = installed is not null;
        // HasUpdate needs both version strings non-empty and unequal; a blank version on either
        // side reports no update. The comparison is ordinal string inequality, so any difference
        // counts, including a lower remote version.
        HasUpdate = installed is { Version.Length: > 0 } && !string.IsNullOrWhiteSpace(Dto.Version)
            && installed.Version != Dto.Version;
    }

    public string Slug => Dto.Slug;

    public string Name => Dto.Name;

    public string ShortDescription => Dto.ShortDescription;

    public bool HasShortDescription => !string.IsNullOrWhiteSpace(ShortDescription);

    public string? CategoryName => Dto.Category?.Name;

    public bool HasCategory => !string.IsNullOrWhiteSpace(CategoryName);

    public bool HasCover => Cover is not null;

    /// <summary>Position in the list (1-based) for the "#1" badge on the top-downloads rail; 0 = none.</summary>
    public int Rank { get; }

    public bool HasRank => Rank > 0;

    /// <summary>
    /// Invariant culture keeps the badge as "#1" regardless of UI language.
    /// </summary>
    public string RankText => "#" + Rank.ToString(CultureInfo.InvariantCulture);

    public string DownloadsText => Localizer.Instance.Format("Addons_Downloads", Dto.DownloadsCount.ToString("N0", Localizer.Instance.Culture));

    /// <summary>
    /// A non-null average with zero ratings still shows the "no ratings" text, though Stars would
    /// draw the average anyway.
    /// </summary>
    public bool HasRating => Dto.RatingAverage is not null && Dto.RatingsCount > 0;

    public string RatingText => HasRating
        ? Dto.RatingAverage!.Value.ToString("0.0", Localizer.Instance.Culture) + " ★ · "
          + Localizer.Instance.Format("Addons_Ratings", Dto.RatingsCount)
        : Localizer.Instance["Addons_NoRatings"];

    public string Stars => Star.Render(Dto.RatingAverage);

    public string PriceText => Dto.IsFree
        ? Localizer.Instance["Addons_Free"]
        : Localizer.Instance.Format("Addons_Price", Dto.Price.ToString("N0", Localizer.Instance.Culture));

    public bool IsFree => Dto.IsFree;

    public async Task LoadImageAsync(IImageCache imageCache)
    {
        // An already loaded cover is kept, so repeated calls while scrolling don't refetch; two
        // calls racing before the first completes can both load.
        if (Cover is not null)
        {
            return;
        }

        Cover = await BitmapLoader.LoadAsync(imageCache, Dto.CoverUrl);
    }
}

/// <summary>Five-character rating strip of filled and empty stars.</summary>
internal static class Star
{
    public static string Render(double? average)
    {
        // Null averages count as zero stars. Clamping to 0..5 keeps the empty-star count
        // non-negative so the string constructor never throws; Math.Round uses banker's rounding,
        // so 2.5 gives 2 filled stars and 3.5 gives 4.
        var filled = (int)Math.Round(Math.Clamp(average ?? 0, 0, 5));
        return new string('★', filled) + new string('☆', 5 - filled);
    }
}
