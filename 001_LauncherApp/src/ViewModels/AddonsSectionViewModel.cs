using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Launcher.Core.Api;
using Launcher.Core.Home;
using Launcher.Core.News;

namespace Launcher.App.ViewModels;

/// <summary>
/// The featured-addons card of the dashboard: the addons placed there, shown with the same
/// <see cref="AddonCardViewModel"/> the addons page uses. Opening one goes to its page in-app.
/// </summary>
public sealed partial class AddonsSectionViewModel : HomeSectionViewModel
{
    private readonly ISectionNavigator _navigator;

    public IReadOnlyList<AddonCardViewModel> Items { get; }

    public override bool IsEmpty => Items.Count == 0;

    public AddonsSectionViewModel(HomeSection section, ISectionNavigator navigator)
        : base(section)
    {
        _navigator = navigator;
        // Dashboard cards carry no rank badge.
        Items = new List<AddonCardViewModel>(
            section.Addons.Select(addon => new AddonCardViewModel(addon)));
    }

    public override void LoadImages(IImageCache imageCache)
    {
        foreach (AddonCardViewModel item in Items)
        {
            _ = item.LoadImageAsync(imageCache);
        }
    }

    /// <summary>
    /// The navigator receives only the slug, so it is the slug that must identify the addon.
    /// </summary>
    [RelayCommand]
    private Task OpenAsync(AddonCardViewModel? item)
        => item is null ? Task.CompletedTask : _navigator.OpenAddonAsync(item.Slug);

    [RelayCommand]
    private void ViewAll()
        => _navigator.Open(LauncherSections.Addons);
}
