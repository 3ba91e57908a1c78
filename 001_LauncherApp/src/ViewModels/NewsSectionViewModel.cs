using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Launcher.Core.Api;
using Launcher.Core.Home;
using Launcher.Core.News;

namespace Launcher.App.ViewModels;

/// <summary>
/// The "Latest news" card of the home page, in either of its two looks: <see cref="IsCards"/> with a
/// banner per post, or <see cref="IsCompact"/> with just a list of titles. The compact look shows no
/// images, so it loads none.
/// </summary>
public sealed partial class NewsSectionViewModel : HomeSectionViewModel
{
    private readonly ISectionNavigator _navigator;

    public IReadOnlyList<NewsItemViewModel> Items { get; }

    /// <summary>
    /// Only the Updates kind is compact; every other kind routed here gets the card look.
    /// </summary>
    public bool IsCompact => Kind == HomeSectionKind.Updates;

    public bool IsCards => !IsCompact;

    public override bool IsEmpty => Items.Count == 0;

    public NewsSectionViewModel(HomeSection section, ISectionNavigator navigator)
        : base(section)
    {
        _navigator = navigator;
        Items = new List<NewsItemViewModel>(
            section.News.Select(news => new NewsItemViewModel(news)));
    }

    public override void LoadImages(IImageCache imageCache)
    {
        // The compact look draws no banners, so skipping the downloads saves network and memory
        // for images nobody sees.
        if (IsCompact)
        {
            return;
        }

        foreach (NewsItemViewModel item in Items)
        {
            _ = item.LoadImageAsync(imageCache);
        }
    }

    /// <summary>
    /// A null item, as when the command fires with no bound post, does nothing instead of reaching
    /// the navigator.
    /// </summary>
    [RelayCommand]
    private Task OpenAsync(NewsItemViewModel? item)
        => item is null ? Task.CompletedTask : _navigator.OpenNewsAsync(item);

    [RelayCommand]
    private void ViewAll()
        => _navigator.Open(LauncherSections.News);
}
