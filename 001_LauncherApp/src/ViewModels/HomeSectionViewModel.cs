using Launcher.Core.Home;
using Launcher.Core.News;

namespace Launcher.App.ViewModels;

/// <summary>
/// One card of the dashboard: the node that turns a wire <see cref="HomeSection"/> into something
/// the grid can bind and draw. Knows its own size and the images it needs, because both are
/// properties of the card rather than of who happens to be showing it.
/// </summary>
public abstract class HomeSectionViewModel : ViewModelBase
{
    public long Id { get; }

    public HomeSectionKind Kind { get; }

    public string Title { get; }

    public string Subtitle { get; }

    /// <summary>
    /// Whitespace-only titles count as absent, so a title of spaces hides the header rather than
    /// drawing an empty one.
    /// </summary>
    public bool HasTitle => !string.IsNullOrWhiteSpace(Title);

    public bool HasSubtitle => !string.IsNullOrWhiteSpace(Subtitle);

    /// <summary>True when there is nothing to show.</summary>
    public abstract bool IsEmpty { get; }

    /// <summary>
    /// Id, kind, title and subtitle are copied once here and never change, so a card must be
    /// rebuilt to reflect new section data.
    /// </summary>
    protected HomeSectionViewModel(HomeSection section)
    {
        Id = section.Id;
        Kind = section.Kind;
        Title = section.Title;
        Subtitle = section.Subtitle;
    }

    /// <summary>Kicks off loading of any remote imagery, detached so a slow banner does not block the card.</summary>
    public virtual void LoadImages(IImageCache imageCache)
    {
    }
}
