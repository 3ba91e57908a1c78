/*
 * Defines immutable records for the JSON the launcher exchanges with its backend API: accounts and
 * login, news, the home screen, addons, download nodes, game clients, manifests and language
 * packs. A source-generated System.Text.Json context serializes them. It maps property names to
 * lower snake_case, so TotpCode becomes totp_code and TotalSizeBytes becomes total_size_bytes, and
 * it drops null properties when writing. A type used with this context needs a JsonSerializable
 * entry, or must be reachable from one. Some payloads are read inside DataEnvelope<T>, while
 * others, such as NewsPageDto and GameManifestDto, are read bare.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

public sealed record UserDto(long Id, string Username, string Email, string? DisplayName, string Role, DateTimeOffset? LastLoginAt);
public sealed record NewsItemDto(
    long Id,
    string Title,
    string Excerpt,
    string Body,
    long? CategoryId,
    string? CategoryName,
    string? CategorySlug,
    string? ImageKey,
    IReadOnlyList<string>? Images,
    DateTimeOffset? PublishedAt);
public sealed record NewsCategoryDto(long Id, string Slug, string Name, string Description);
public sealed record NewsPageDto(List<NewsItemDto> Items, PageMetaDto Pagination);
/// <summary>
/// Shared by NewsPageDto and AddonPageDto; the JSON names are page, limit, total and total_pages.
/// </summary>
public sealed record PageMetaDto(int Page, int Limit, int Total, int TotalPages);
public sealed record LauncherVersionDto(string Channel, string Version, string? Notes, string? DownloadUrl, string? Sha256, long? SizeBytes, DateTimeOffset? PublishedAt);
/// <summary>
/// Error is typed object, so any JSON shape is accepted; System.Text.Json reads it as a JsonElement
/// rather than a concrete type.
/// </summary>
public sealed record ApiErrorDto(object? Error);
/// <summary>
/// Null Email, Password or TotpCode are left out of the request body because the context skips
/// nulls when writing.
/// </summary>
public sealed record LoginRequestDto(string Username, string? Email, string? Password, string? TotpCode);
/// <summary>
/// Every field is nullable, so a response carrying only some of them, such as State and Mfa without
/// a token, still deserializes.
/// </summary>
public sealed record LoginResponseDto(string? AccessToken, DateTimeOffset? ExpiresAt, string? RefreshToken, UserDto? User, string? State, MfaSessionDto? Mfa);
/// <summary>
/// A field left null is omitted from the body, not sent as null.
/// </summary>
public sealed record UpdateProfileRequestDto(string? DisplayName, string? Email);
public sealed record ChangePasswordRequestDto(string CurrentPassword, string NewPassword);

/// <summary>
/// Launcher version fields sit flat beside the news, announcement and shortcut lists, so one
/// request can fill the home screen.
/// </summary>
public sealed record HomeDto(string? Version, string? Channel, string? Notes, string? Sha256, long? SizeBytes, DateTimeOffset? PublishedAt, string? DownloadUrl,
    List<NewsItemDto>? News, List<AnnouncementDto>? Announcements, List<ShortcutDto>? Shortcuts);
public sealed record AnnouncementDto(long Id, string Title, string Body, string Type, DateTimeOffset? CreatedAt);
public sealed record ShortcutDto(string Id, string Name, string Url, string Icon);

public sealed record AddonCategoryDto(long Id, string? Slug, string? Name);
/// <summary>
/// Featured and Recommended are non-nullable, so a missing key reads as false. Rating stays a
/// string and is not parsed.
/// </summary>
public sealed record AddonDto(
    long Id,
    long SiteId,
    string Slug,
    string Name,
    string? ModId,
    string? Summary,
    string? Version,
    string? Channel,
    DateTimeOffset? ReleaseDate,
    string? Changelog,
    List<AddonChangelogDto>? FullChangelog,
    string? DownloadUrl,
    string? Sha256,
    long? SizeBytes,
    List<string>? Requirements,
    List<string>? Languages,
    string? Rating,
    long? DownloadCount,
    bool Featured,
    bool Recommended,
    string? Logo,
    List<string>? Screenshots,
    AddonCategoryDto? Category);
public sealed record AddonHighlightsDto(AddonDto? Featured, List<AddonDto> Recommended);
public sealed record AddonPageDto(List<AddonDto> Items, PageMetaDto Pagination);
public sealed record AddonDownloadDto(string Name, string? Version, string? Channel, string? DownloadUrl, string? Sha256, long? SizeBytes);
/// <summary>
/// Date is kept as raw text, not converted to a DateTimeOffset.
/// </summary>
public sealed record AddonChangelogDto(string? Version, string? Date, string? Content);

public sealed record DownloadNodeDto(string Name, string Url, string Region, string Mode, int Priority);
/// <summary>
/// Dictionary keys in PatchPlatforms are not renamed by the property naming policy, so they are
/// kept exactly as the server sends them.
/// </summary>
public sealed record GameClientDto(string Branch, string Version, string? Build, string Packages, Dictionary<string, string[]>? PatchPlatforms, DateTimeOffset? RelaunchedAt);
/// <summary>
/// When the JSON omits a property, its constructor default applies: schema_version reads as "1" and
/// total_size_bytes as 0.
/// </summary>
public sealed record GameManifestDto(
    string Branch,
    string Version,
    string? Build,
    List<ManifestFileDto> Files,
    string SchemaVersion = "1",
    DateTimeOffset? UpdatedAt = null,
    long TotalSizeBytes = 0);
/// <summary>
/// A file entry without os or needs_admin falls back to "Windows" and false.
/// </summary>
public sealed record ManifestFileDto(string Path, long Size, string Sha256, DateTimeOffset? ModifiedAt = null, string Os = "Windows", GameLocaleDto? Locale = null, bool NeedsAdmin = false, string? DownloadUrl = null);
/// <summary>
/// Every parameter has a default, so an empty locale object deserializes with null strings and all
/// flags false.
/// </summary>
public sealed record GameLocaleDto(
    string? LaunchCode = null,
    string? Code = null,
    string? Name = null,
    string? NativeName = null,
    string? Region = null,
    bool IsDefault = false,
    bool SupportsVoiceover = false,
    bool SupportsVideoSubtitles = false);

public sealed record LanguageDto(string Code, string Name, string NativeName);
/// <summary>
/// Keys are translation lookup entries; as dictionary keys, they bypass the snake_case policy.
/// </summary>
public sealed record LanguagePackDto(string Locale, string Branch, string Version, string? PackVersion, Dictionary<string, string> Keys);

[JsonSourceGenerationOptions(
    PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(LoginRequestDto))]
[JsonSerializable(typeof(UpdateProfileRequestDto))]
[JsonSerializable(typeof(ChangePasswordRequestDto))]
[JsonSerializable(typeof(LoginResponseDto))]
[JsonSerializable(typeof(DataEnvelope<UserDto>))]
[JsonSerializable(typeof(DataEnvelope<NewsItemDto>))]
[JsonSerializable(typeof(DataEnvelope<List<NewsCategoryDto>>))]
[JsonSerializable(typeof(NewsPageDto))]
[JsonSerializable(typeof(LauncherVersionDto))]
[JsonSerializable(typeof(ApiErrorDto))]
[JsonSerializable(typeof(HomeDto))]
[JsonSerializable(typeof(List<NewsItemDto>))]
[JsonSerializable(typeof(List<AnnouncementDto>))]
[JsonSerializable(typeof(List<ShortcutDto>))]
[JsonSerializable(typeof(List<AddonDto>))]
[JsonSerializable(typeof(DataEnvelope<AddonHighlightsDto>))]
[JsonSerializable(typeof(DataEnvelope<AddonDto>))]
[JsonSerializable(typeof(AddonPageDto))]
[JsonSerializable(typeof(AddonDownloadDto))]
[JsonSerializable(typeof(DataEnvelope<List<DownloadNodeDto>>))]
[JsonSerializable(typeof(DataEnvelope<List<GameClientDto>>))]
[JsonSerializable(typeof(GameManifestDto))]
[JsonSerializable(typeof(DataEnvelope<List<LanguageDto>>))]
[JsonSerializable(typeof(DataEnvelope<LanguagePackDto>))]
public sealed partial class LauncherJsonContext : JsonSerializerContext;
