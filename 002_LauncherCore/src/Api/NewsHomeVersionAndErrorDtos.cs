namespace Launcher.Core.Api;

/// <summary>One news article.</summary>
/// <param name="Id">Numeric id.</param>
/// <param name="Slug">URL-safe stable identifier.</param>
/// <param name="Title">Article title.</param>
/// <param name="Excerpt">Short plain-text preview.</param>
/// <param name="ImageUrl">Header image URL, when present.</param>
/// <param name="Featured">True for featured items.</param>
/// <param name="PublishedAt">Publication time.</param>
/// <param name="Categories">Categories this item is filed under.</param>
/// <param name="WebUrl">Canonical page on the web.</param>
/// <param name="BodyHtml">Full HTML body.</param>
public sealed record NewsItemDto(
    long Id,
    string Slug,
    string Title,
    string Excerpt,
    string ImageUrl,
    bool Featured,
    DateTimeOffset? PublishedAt,
    IReadOnlyList<NewsCategoryDto> Categories,
    string WebUrl,
    string BodyHtml);

/// <summary>Offset pagination metadata for the news listing.</summary>
/// <param name="CurrentPage">Current page.</param>
/// <param name="LastPage">Total page count.</param>
/// <param name="PerPage">Page size.</param>
/// <param name="Total">Total matching items.</param>
public sealed record PageMetaDto(int CurrentPage, int LastPage, int PerPage, int Total);

/// <summary>A page of news.</summary>
/// <param name="Data">Items on this page.</param>
/// <param name="Meta">Offset pagination metadata.</param>
public sealed record NewsPageDto(IReadOnlyList<NewsItemDto> Data, PageMetaDto Meta);

/// <summary>The launcher's update advertisement.</summary>
/// <param name="Latest">Latest launcher version.</param>
/// <param name="Minimum">Oldest version still supported.</param>
/// <param name="DownloadUrl">Installer/update URL.</param>
public sealed record LauncherVersionDto(string Latest, string Minimum, string DownloadUrl);

/// <summary>Standard error envelope returned for failed responses.</summary>
/// <param name="Message">Human-readable message.</param>
/// <param name="Errors">Optional field-level validation errors.</param>
public sealed record ApiErrorDto(string Message, Dictionary<string, string[]>? Errors);

/// <summary>Aggregated launcher home payload.</summary>
/// <param name="RefreshSeconds">Recommended client polling interval in seconds.</param>
/// <param name="SupportUrl">Support/help platform base URL.</param>
/// <param name="Sections">Homepage sections in display order.</param>
public sealed record HomeDto(
    int RefreshSeconds,
    string SupportUrl,
    IReadOnlyList<HomeSectionDto> Sections);
