/*
 * Defines immutable record types that match the JSON bodies the launcher sends to and receives
 * from its HTTP API, covering accounts and login, news, launcher version, languages, the home page
 * and addons. Responses may arrive wrapped in DataEnvelope, which reads the payload from a
 * top-level "data" property. The records hold data only; UserDto.IsAdmin is the one computed
 * member.
 */
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

/// <summary>
/// The explicit JsonPropertyName binds the "data" key whatever naming policy the serializer uses,
/// so deserializing {"data": {...}} as DataEnvelope&lt;UserDto&gt; yields the inner user.
/// </summary>
public sealed record DataEnvelope<T>([property: JsonPropertyName("data")] T Data);

public sealed record UserDto(
    long Id,
    string Email,
    string DisplayName,
    string? Bio,
    string? AvatarUrl,
    string? Role,
    string? Theme,
    string? Language,
    int? CrystalsBalance,
    string? CreatedAt)
{
    /// <summary>
    /// Both admins and moderators count, compared without regard to case: a Role of "Moderator"
    /// gives true, while null or "user" gives false.
    /// </summary>
    public bool IsAdmin =>
        string.Equals(Role, "admin", StringComparison.OrdinalIgnoreCase)
        || string.Equals(Role, "moderator", StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// PositionOrder is nullable, so categories may arrive without an ordering value.
/// </summary>
public sealed record NewsCategoryDto(
    long Id,
    string Slug,
    string Name,
    string? Kind,
    int? PositionOrder);

public sealed record NewsItemDto(
    long Id,
    string Slug,
    string Title,
    string? Summary,
    string? CoverUrl,
    NewsCategoryDto? Category,
    string? PublishedAt,
    bool Pinned,
    bool Recommended);

/// <summary>
/// Total is nullable, unlike the non-null Total in AddonPageDto.
/// </summary>
public sealed record NewsPageDto(IReadOnlyList<NewsItemDto>? Items, int? Total);

public sealed record LauncherVersionDto(
    string? LatestVersion,
    string? MinimumSupported,
    string? NotesUrl,
    string? BinaryUrl);

public sealed record ApiErrorDto(string? Code, string? Message);

public sealed record LoginRequestDto(string Email, string Password);

/// <summary>
/// ExpiresInSeconds may be absent, so a caller cannot count on a known token lifetime.
/// </summary>
public sealed record LoginResponseDto(string AccessToken, int? ExpiresInSeconds);

/// <summary>
/// Every field is nullable, so one record type serves updates of any subset of profile fields.
/// </summary>
public sealed record UpdateProfileRequestDto(
    string? DisplayName,
    string? Bio,
    string? AvatarUrl,
    string? Theme,
    string? Language);

/// <summary>
/// The confirmation travels alongside the new password, and this record does not check that the two
/// match.
/// </summary>
public sealed record ChangePasswordRequestDto(
    string CurrentPassword,
    string NewPassword,
    string NewPasswordConfirmation);

// ---------- games / download / browse ----------

/// <summary>Server status node from <c>/api/v1/downloads/nodes</c>.</summary>
public sealed record DownloadNodeDto(
    string? Key, string? Name, string? Location, string? Url);

/// <summary>Game client variant (<c>/api/v1/games</c>).</summary>
public sealed record GameClientDto(
    string? Code, string? Name, string? Color,
    string? ClientVersion, string? Protocol,
    string? IgdVersion, string? IgdUrl);

/// <summary>Per-game file manifest from <c>/api/v1/games/{code}/manifest</c>.</summary>
public sealed record GameManifestDto(
    IReadOnlyList<string>? Files,
    string? ClientVersion, string? IgdVersion, string? IgdUrl);

/// <summary>
/// Selectable and Position are nullable, so code reading them needs a default for when they are
/// missing.
/// </summary>
public sealed record LanguageDto(
    string Code, string Name, string? Flag, string? Accent,
    bool? Selectable, int? Position);

// `progress` phrase values are strings (null = not yet translated).
public sealed record LanguagePackDto(
    string Code, string Name, string? Flag, string? Accent,
    int Version, string Mode,
    LanguagePack Phrases, LanguagePack? English,
    // Webview UI strings merged for the given locale (nav / theme time / footer).
    LanguagePack Ui,
    Dictionary<string, Dictionary<string, string>>? Progress);

// ---------- home ----------

/// <summary>Composite <c>/api/v1/home</c> payload. Each list is independently optional
/// so the launcher renders whichever sections the server actually returns.</summary>
public sealed record HomeDto(
    IReadOnlyList<NewsItemDto>? Featured,
    IReadOnlyList<NewsItemDto>? Recent,
    IReadOnlyList<AnnouncementDto>? Announcements,
    IReadOnlyList<ShortcutDto>? Shortcuts);

/// <summary>
/// Every member, Id included, is nullable, so an announcement may lack an identifier.
/// </summary>
public sealed record AnnouncementDto(
    long? Id, string? Title, string? Body, string? Type, bool? Dismissible);

/// <summary>
/// All four members are nullable, so a shortcut may arrive without an Href.
/// </summary>
public sealed record ShortcutDto(
    string? Key, string? Label, string? Icon, string? Href);

/// <summary>Lightweight addon reference used inside the addons hub highlight rails.</summary>
public sealed record AddonDto(
    long Id,
    string Slug,
    string Name,
    string? ShortDescription,
    string? CoverUrl,
    AddonCategoryDto? Category,
    string? Version,
    string? Author,
    int Price,
    bool IsFree,
    bool IsFeatured,
    int DownloadsCount,
    double? RatingAverage,
    int RatingsCount,
    DateTimeOffset? PublishedAt,
    string? WebUrl,
    string? DescriptionHtml,
    string? CompatibilityHtml,
    IReadOnlyList<string>? Images,
    IReadOnlyList<AddonChangelogDto>? Changelogs,
    bool? HasDownload,
    bool? Acquired,
    int? UserRating);
