/*
 * Wraps one news item for list display, exposing its fields plus derived date strings and badge
 * lists. Both badge lists are built once, when the item is constructed. The image starts empty and
 * is filled only when LoadImageAsync is awaited with a cache. FormatDate and BuildBadges are
 * shared with the detail view.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Launcher.App.Localization;
using Launcher.Core.Api;
using Launcher.Core.News;

namespace Launcher.App.ViewModels;

/// <summary>A post as it appears in a list.</summary>
public sealed partial class NewsItemViewModel(NewsItemDto news) : ViewModelBase
{
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasImage))]
    private Bitmap? _image;

    public string Slug => news.Slug;

    public string Title => news.Title;

    public string Excerpt => news.Excerpt;

    public bool IsFeatured => news.Featured;

    public string WebUrl => news.WebUrl;

    public bool HasImage => Image is not null;

    public string DateText => FormatDate(news.PublishedAt, "Format_DateShort");

    public string LongDateText => FormatDate(news.PublishedAt, "Format_DateLong");

    /// <summary>The categories as badges. Computed once per item.</summary>
    public IReadOnlyList<Badge> Badges { get; } = BuildBadges(news.Categories, featured: false);

    /// <summary>
    /// Unlike Badges, this list ends with a featured badge when the post is featured.
    /// </summary>
    public IReadOnlyList<Badge> FeaturedBadges { get; } = BuildBadges(news.Categories, featured: news.Featured);

    /// <summary>
    /// Null categories give an empty string; otherwise the names are joined with a middle dot, e.g.
    /// "Patch · Events".
    /// </summary>
    public string CategoriesText => string.Join(" · ", news.Categories?.Select(c => c.Name) ?? []);

    public async Task LoadImageAsync(IImageCache imageCache)
    {
        // Stays null when there is no URL, the cache misses or decoding fails.
        Image = await BitmapLoader.LoadAsync(imageCache, news.ImageUrl);
    }

    /// <summary>
    /// Converts to local time and uses the localized pattern and culture; a null date gives an
    /// empty string.
    /// </summary>
    internal static string FormatDate(DateTimeOffset? date, string formatKey) =>
        date is { } d
            ? d.ToLocalTime().ToString(Localizer.Instance[formatKey], Localizer.Instance.Culture)
            : string.Empty;

    internal static IReadOnlyList<Badge> BuildBadges(IReadOnlyList<NewsCategoryDto>? categories, bool featured)
    {
        var badges = (categories ?? [])
            .Select(category => Badge.ForCategory(category.Slug, category.Name))
            .ToList();

        if (featured)
        {
            // Appended after every category badge, so it is always last.
            badges.Add(Badge.Featured(Localizer.Instance["Home_Featured"]));
        }

        return badges;
    }
}
