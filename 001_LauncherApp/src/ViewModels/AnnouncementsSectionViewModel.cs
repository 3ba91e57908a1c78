using System.Collections.Generic;
using System.Linq;
using Launcher.Core.Api;
using Launcher.Core.Home;
using Launcher.Core.News;

namespace Launcher.App.ViewModels;

/// <summary>A moderator-published note card on the home page — announcement or event, per <see cref="HomeSection.Kind"/>.</summary>
public sealed class AnnouncementsSectionViewModel : HomeSectionViewModel
{
    public IReadOnlyList<AnnouncementViewModel> Items { get; }

    /// <summary>True for the event variant of the card.</summary>
    public bool IsEvents => Kind == HomeSectionKind.Events;

    public override bool IsEmpty => Items.Count == 0;

    public AnnouncementsSectionViewModel(HomeSection section, ISectionNavigator navigator)
        : base(section)
    {
        // Every announcement shares the section's navigator, so all notes in one card open links
        // the same way.
        Items = new List<AnnouncementViewModel>(
            section.Announcements.Select(announcement => new AnnouncementViewModel(announcement, navigator)));
    }

    /// <summary>
    /// Loads are fired without awaiting; each note sets its own Image when done and raises HasImage
    /// then.
    /// </summary>
    public override void LoadImages(IImageCache imageCache)
    {
        foreach (AnnouncementViewModel item in Items)
        {
            _ = item.LoadImageAsync(imageCache);
        }
    }
}
