using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.Core.Home;
using Launcher.Core.News;

namespace Launcher.App.ViewModels;

/// <summary>
/// A free-form card of moderator copy: text, an optional image and an optional button that opens a
/// link. Read-through rather than a list, so it carries the text and the button and nothing else.
/// </summary>
public sealed partial class CustomSectionViewModel : HomeSectionViewModel
{
    private readonly ISectionNavigator _navigator;
    private readonly string? _url;
    private readonly string? _imageUrl;

    public string? Body { get; }

    public string ButtonLabel { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasImage))]
    public partial Bitmap? Image { get; set; }

    public bool HasBody => !string.IsNullOrWhiteSpace(Body);

    public bool HasImage => Image is not null;

    /// <summary>
    /// Empty-string checks, unlike the body's whitespace check, let a URL of spaces still show the
    /// button.
    /// </summary>
    public bool HasLink => !string.IsNullOrEmpty(_url);

    /// <summary>
    /// The image URL, not the loaded bitmap, counts here, so a card with only an image is kept
    /// while its download is pending or has failed.
    /// </summary>
    public override bool IsEmpty => !HasBody && string.IsNullOrEmpty(_imageUrl) && !HasTitle;

    public CustomSectionViewModel(HomeSection section, ISectionNavigator navigator)
        : base(section)
    {
        _navigator = navigator;
        _url = section.Url;
        _imageUrl = section.ImageUrl;
        Body = section.Body;
        ButtonLabel = string.IsNullOrWhiteSpace(section.ButtonLabel)
            ? Localizer.Instance["Announcement_Open"]
            : section.ButtonLabel!;
    }

    /// <summary>
    /// Fire-and-forget so the card shows at once; Image and HasImage update when the load finishes.
    /// </summary>
    public override void LoadImages(IImageCache imageCache)
        => _ = LoadImageAsync(imageCache);

    [RelayCommand]
    private Task OpenAsync() => _navigator.OpenLinkAsync(_url);

    private async Task LoadImageAsync(IImageCache imageCache)
        => Image = await BitmapLoader.LoadAsync(imageCache, _imageUrl);
}
