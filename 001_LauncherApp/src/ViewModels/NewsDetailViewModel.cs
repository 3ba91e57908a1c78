/*
 * Backs the article view for one news item. The constructor copies the list item's excerpt,
 * badges, link and image so the story can be read at once. LoadAsync then fetches the full detail
 * from the news service and replaces those values. A failed fetch leaves what is shown in place
 * and only sets a localized error message.
 */
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.App.Services;
using Launcher.Core.Api;
using Launcher.Core.News;
using Launcher.Core.Text;

namespace Launcher.App.ViewModels;

/// <summary>
/// The news story destination: the article text, its image, and the chance to open
/// it on the web.
/// </summary>
public sealed partial class NewsDetailViewModel : ViewModelBase
{
    private readonly NewsItemViewModel _summary;
    private readonly INewsService _news;
    private readonly IImageCache _imageCache;
    private readonly IUrlOpener _urlOpener;

    [ObservableProperty] private string _body;
    [ObservableProperty] private IReadOnlyList<Badge> _badges;
    [ObservableProperty] private string _webUrl;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasImage))] private Bitmap? _image;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private string? _errorMessage;

    public NewsDetailViewModel(NewsItemViewModel summary, INewsService news, IImageCache imageCache, IUrlOpener urlOpener)
    {
        _summary = summary;
        _news = news;
        _imageCache = imageCache;
        _urlOpener = urlOpener;

        // The summary is already enough to read the story; the full body follows.
        _body = summary.Excerpt;
        _badges = summary.Badges;
        _webUrl = summary.WebUrl;
        _image = summary.Image;
    }

    public string Title => _summary.Title;

    public string DateText => _summary.LongDateText;

    public bool HasImage => Image is not null;

    public async Task LoadAsync()
    {
        IsLoading = true;
        try
        {
            var detail = await _news.GetDetailAsync(_summary.Slug);
            var plain = HtmlText.ToPlainText(detail.BodyHtml);
            // If the HTML reduces to an empty string, the detail's excerpt is used instead of a
            // blank body.
            Body = string.IsNullOrEmpty(plain) ? detail.Excerpt : plain;

            Badges = NewsItemViewModel.BuildBadges(detail.Categories, featured: false);
            WebUrl = detail.WebUrl;
            // ??= keeps a bitmap the list item already decoded and loads the detail image only
            // when there is none.
            Image ??= await BitmapLoader.LoadAsync(_imageCache, detail.ImageUrl);
        }
        catch (ApiException ex) when (ex.Kind != ApiErrorKind.Cancelled && Body.Length > 0)
        {
            // The summary is already on screen; refining it is not worth replacing it.
            ErrorMessage = Localizer.Instance["Error_Network"];
        }
        catch (ApiException ex)
        {
            ErrorMessage = ErrorMessages.For(ex);
        }
        finally
        {
            // In finally so the spinner also clears when a non-API exception escapes.
            IsLoading = false;
        }
    }

    [RelayCommand]
    private Task OpenOnWebAsync() => _urlOpener.OpenTrustedAsync(WebUrl);
}
