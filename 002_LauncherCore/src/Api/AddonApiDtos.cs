namespace Launcher.Core.Api;

/// <summary>
/// Id is an int here, unlike the long ids on the news and addon records.
/// </summary>
public sealed record AddonCategoryDto(int Id, string Slug, string Name);

/// <summary>
/// Date is kept as a raw string, not parsed into a date type.
/// </summary>
public sealed record AddonChangelogDto(string Version, string? Date, string Notes);

/// <summary>/api/v1/addons payload (paginated).</summary>
public sealed record AddonPageDto(
    IReadOnlyList<AddonDto>? Items,
    int Total,
    int Page,
    int PerPage);

/// <summary>Addon download descriptor returned by <c>/api/v1/addons/{slug}/download</c>.
/// `AdenaCost` is null for free addons; otherwise the cost is debited server-side.
/// The actual SHA256 is computed by the launcher itself after the file lands on disk
/// (the manifest does not carry one). Pass it back to the server via
/// <c>registerDownload(sha256)</c>.</summary>
public sealed record AddonDownloadDto(
    string Slug,
    string Version,
    string Filename,
    long Size,
    string DownloadUrl,
    int Price,
    int? AdenaCost);

/// <summary>
/// Each rail is optional; Featured is a single addon, while Popular and Recent are lists.
/// </summary>
public sealed record AddonHighlightsDto(
    AddonDto? Featured,
    IReadOnlyList<AddonDto>? Popular,
    IReadOnlyList<AddonDto>? Recent);
