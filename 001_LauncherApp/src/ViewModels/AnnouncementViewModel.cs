/*
 * Wraps one announcement record for binding on the home page. Text, link and button label come
 * straight from it, with a localized default label when the record's is blank. WhenText builds a
 * dated caption from the kind and dates, and the level picks an accent colour plus a translucent
 * background. The image arrives later through LoadImageAsync, which the owning section starts
 * without awaiting. Setting Image also raises a change for HasImage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.App.Services;
using Launcher.Core.Api;
using Launcher.Core.News;

namespace Launcher.App.ViewModels;

/// <summary>
/// One moderator-published note on the home page — an announcement or an event. Owns its image the
/// same way a news card does; when there is a link, opening the card opens that.
/// </summary>
public sealed partial class AnnouncementViewModel : ViewModelBase
{
    private readonly AnnouncementDto _announcement;
    private readonly ISectionNavigator _navigator;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasImage))]
    public partial Bitmap? Image { get; set; }

    public AnnouncementViewModel(AnnouncementDto announcement, ISectionNavigator navigator)
    {
        _announcement = announcement;
        _navigator = navigator;
    }

    public string Title => _announcement.Title;

    public string Body => _announcement.Body;

    public bool HasBody => !string.IsNullOrWhiteSpace(Body);

    public bool HasImage => Image is not null;

    public bool HasLink => !string.IsNullOrEmpty(_announcement.Url);

    public string ButtonLabel => string.IsNullOrWhiteSpace(_announcement.ButtonLabel)
        ? Localizer.Instance["Announcement_Open"]
        : _announcement.ButtonLabel!;

    /// <summary>True for an event; false for a plain announcement.</summary>
    public bool IsEvent => _announcement.Kind == "event";

    /// <summary>True while the event has not yet begun, which the card words differently from one already under way.</summary>
    public bool IsUpcoming => _announcement.IsUpcoming;

    /// <summary>
    /// An upcoming event reads as the upcoming label plus its start date. Otherwise the caption
    /// joins an optional "now" lead (events only) and an optional "until" date, dropping empty
    /// parts. A plain announcement with no end date therefore yields an empty string, and HasWhen
    /// is false.
    /// </summary>
    public string WhenText
    {
        get
        {
            Localizer localizer = Localizer.Instance;
            if (IsUpcoming)
            {
                return localizer["Dashboard_Upcoming"] + " · " + localizer.Format(
                    "Dashboard_Starts", Formatting.Date(_announcement.StartsAt, "Format_DateShort"));
            }

            string? lead = IsEvent ? localizer["Dashboard_Now"] : null;
            string? trail = _announcement.EndsAt is null ? null :
                localizer.Format("Dashboard_Until", Formatting.Date(_announcement.EndsAt, "Format_DateShort"));
            return string.Join(" · ", new[] { lead, trail }.Where(part => !string.IsNullOrEmpty(part)));
        }
    }

    public bool HasWhen => !string.IsNullOrEmpty(WhenText);

    /// <summary>
    /// Any level other than the three named ones, including a missing one, falls back to the last
    /// colour.
    /// </summary>
    public IBrush AccentBrush => _announcement.Level switch
    {
        "critical" => Brush(0xEF4444),
        "warning" => Brush(0xFBBF24),
        "success" => Brush(0x22C55E),
        _ => Brush(0x00E5FF),
    };

    public IBrush BackgroundBrush => _announcement.Level switch
    {
        "critical" => Brush(0xEF4444, 0.12),
        "warning" => Brush(0xFBBF24, 0.1),
        "success" => Brush(0x22C55E, 0.1),
        _ => Brush(0x00E5FF, 0.08),
    };

    public async Task LoadImageAsync(IImageCache imageCache)
        => Image = await BitmapLoader.LoadAsync(imageCache, _announcement.ImageUrl);

    [RelayCommand]
    private Task OpenAsync() => _navigator.OpenLinkAsync(_announcement.Url);

    /// <summary>
    /// Alpha scales to a byte, so 0.12 × 255 = 30.6 rounds to 31. Each cast keeps the low byte of
    /// its shift, so 0xEF4444 gives red 0xEF, green 0x44 and blue 0x44.
    /// </summary>
    private static ImmutableSolidColorBrush Brush(uint rgb, double alpha = 1.0)
        => new(Color.FromArgb((byte)Math.Round(alpha * 255), (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb));
}
