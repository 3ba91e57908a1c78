using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.Core.Api;
using Launcher.Core.Home;
using Launcher.Core.News;

namespace Launcher.App.ViewModels;

/// <summary>
/// The carousel banner of the dashboard: all the chosen posts in one wide space, stepping
/// from one to the next. Each slide is the same <see cref="NewsItemViewModel"/> the news list uses,
/// so a banner post and an ordinary post cannot disagree about anything they both show.
/// </summary>
public sealed partial class HeroSectionViewModel : HomeSectionViewModel
{
    private readonly ISectionNavigator _navigator;

    public IReadOnlyList<NewsItemViewModel> Items { get; }

    [ObservableProperty]
    public partial int SelectedIndex { get; set; }

    public override bool IsEmpty => Items.Count == 0;

    public bool HasMany => Items.Count > 1;

    public HeroSectionViewModel(HomeSection section, ISectionNavigator navigator)
        : base(section)
    {
        _navigator = navigator;
        Items = new List<NewsItemViewModel>(
            section.News.Select(news => new NewsItemViewModel(news)));
    }

    /// <summary>
    /// Each slide loads on its own and is not awaited, so one slow or failing image does not hold
    /// up the others or the caller.
    /// </summary>
    public override void LoadImages(IImageCache imageCache)
    {
        foreach (NewsItemViewModel item in Items)
        {
            _ = item.LoadImageAsync(imageCache);
        }
    }

    [RelayCommand]
    private Task OpenAsync(NewsItemViewModel? item)
        => item is null ? Task.CompletedTask : _navigator.OpenNewsAsync(item);

    /// <summary>
    /// Adding Items.Count before the modulo keeps the result non-negative: with 3 slides, stepping
    /// back from 0 gives (0 - 1 + 3) % 3 = 2.
    /// </summary>
    [RelayCommand]
    private void Previous()
        => SelectedIndex = Items.Count == 0 ? 0 : (SelectedIndex - 1 + Items.Count) % Items.Count;

    /// <summary>
    /// An empty carousel pins the index to 0 rather than dividing by zero; with 3 slides, 2 wraps
    /// to (2 + 1) % 3 = 0.
    /// </summary>
    [RelayCommand]
    private void Next()
        => SelectedIndex = Items.Count == 0 ? 0 : (SelectedIndex + 1) % Items.Count;
}
