/*
 * Defines the JSON requests and responses the launcher exchanges with its backend as immutable
 * positional records, plus a source-generated serializer context that holds their metadata. Under
 * that context, property names are written and read in lower snake_case, so properties without
 * JsonPropertyName still map to names like content_html or refresh_seconds, and null properties
 * are left out when writing. Only types listed on the context, and types reachable from their
 * properties, get generated metadata, so a new top-level request or response type needs its own
 * JsonSerializable entry. Renaming a record parameter changes its wire name unless an explicit
 * name pins it.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

/// <summary>
/// Wraps responses that nest their payload under a data key; each closed form in use, such as
/// DataEnvelope&lt;UserDto&gt;, is listed separately on the context because generated metadata is
/// per closed generic type.
/// </summary>
public sealed record DataEnvelope<T>(T Data);

/// <summary>
/// Errors maps a field name to its messages. Because nulls are skipped on write, Code and Errors
/// vanish from the JSON when unset, and when they are absent on read they fall back to their null
/// defaults.
/// </summary>
public sealed record ApiErrorDto(string Message, [property: JsonPropertyName("code")] string? Code = null, IReadOnlyDictionary<string, IReadOnlyList<string>>? Errors = null);

/// <summary>
/// The naming policy alone turns Email and Password into email and password on the wire.
/// </summary>
public sealed record LoginRequestDto(string Email, string Password);

public sealed record UpdateProfileRequestDto(string Email, [property: JsonPropertyName("client_id")] string ClientId, [property: JsonPropertyName("locale")] string Locale);

/// <summary>
/// CurrentPassword is nullable, and because nulls are skipped on write, a null value drops
/// current_password from the request body entirely rather than sending a JSON null.
/// </summary>
public sealed record ChangePasswordRequestDto([property: JsonPropertyName("current_password")] string? CurrentPassword, [property: JsonPropertyName("new_password")] string NewPassword, [property: JsonPropertyName("new_password_confirmation")] string NewPasswordConfirmation);

/// <summary>
/// Token data and the signed-in user arrive in one body, so a single login response yields both.
/// </summary>
public sealed record LoginResponseDto([property: JsonPropertyName("token_type")] string TokenType, [property: JsonPropertyName("access_token")] string AccessToken, [property: JsonPropertyName("expires_in")] long ExpiresIn, UserDto User);

public sealed record UserDto(string Id, string Name, [property: JsonPropertyName("email")] string? Email, [property: JsonPropertyName("client_id")] string ClientId, [property: JsonPropertyName("locale")] string Locale, bool Banned);

/// <summary>
/// Summary, ContentHtml and Ip have no explicit name and bind to summary, content_html and ip
/// through the snake_case policy; the nullable dates read a missing or null value as null.
/// </summary>
public sealed record NewsItemDto(long Id, [property: JsonPropertyName("category_id")] long CategoryId, [property: JsonPropertyName("category_name")] string CategoryName, string Title, string? Summary, string? ContentHtml, [property: JsonPropertyName("image_url")] string? ImageUrl, [property: JsonPropertyName("published_at")] DateTimeOffset? PublishedAt, string? Ip, [property: JsonPropertyName("created_at")] DateTimeOffset? CreatedAt);

/// <summary>
/// ShortOnMain, ShowOnMain and Slider reach short_on_main, show_on_main and slider only through the
/// naming policy, so renaming these parameters changes which JSON fields they bind to.
/// </summary>
public sealed record NewsCategoryDto(long Id, string Name, bool ShortOnMain, bool ShowOnMain, bool Slider, string? Color);

/// <summary>
/// Items sit under data, and the paging counters are nullable so a response without them still
/// deserializes; for example, a body holding only data yields CurrentPage, LastPage, PerPage and
/// Total all null.
/// </summary>
public sealed record NewsPageDto(
    IReadOnlyList<NewsItemDto> Data,
    [property: JsonPropertyName("current_page")] int? CurrentPage,
    [property: JsonPropertyName("last_page")] int? LastPage,
    [property: JsonPropertyName("per_page")] int? PerPage,
    int? Total);

/// <summary>
/// DownloadUrl is nullable, so a version response without a download link still reads.
/// </summary>
public sealed record LauncherVersionDto(string Version, [property: JsonPropertyName("download_url")] string? DownloadUrl);

/// <summary>
/// Every field after Name has a default, so a node JSON carrying just id and name reads with
/// RegionCode "global", empty patch URLs, Recommended false, and the relative paths healthz,
/// api/metadata and api/versions. The backup URLs stay null when absent and are left out if such a
/// node is written back through the context.
/// </summary>
public sealed record DownloadNodeDto(
    [property: JsonPropertyName("id")] long Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("game_name")] string GameName = "",
    [property: JsonPropertyName("game_code")] string GameCode = "",
    [property: JsonPropertyName("region_code")] string RegionCode = "global",
    [property: JsonPropertyName("patch_url")] string PatchUrl = "",
    [property: JsonPropertyName("patch_list_url")] string PatchListUrl = "",
    [property: JsonPropertyName("backup_patch_url")] string? BackupPatchUrl = null,
    [property: JsonPropertyName("backup_patch_list_url")] string? BackupPatchListUrl = null,
    [property: JsonPropertyName("recommended")] bool Recommended = false,
    [property: JsonPropertyName("health_path")] string HealthPath = "healthz",
    [property: JsonPropertyName("metadata_path")] string MetadataPath = "api/metadata",
    [property: JsonPropertyName("versions_path")] string VersionsPath = "api/versions");

/// <summary>
/// DefaultSourceNodeId is nullable, so a client may name no default node; DownloadNodes becomes
/// null, not an empty list, when download_nodes is absent.
/// </summary>
public sealed record GameClientDto(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("region_code")] string RegionCode,
    [property: JsonPropertyName("executable")] string Executable,
    [property: JsonPropertyName("files_path")] string FilesPath,
    [property: JsonPropertyName("default_source_node_id")] long? DefaultSourceNodeId,
    [property: JsonPropertyName("download_nodes")] IReadOnlyList<DownloadNodeDto>? DownloadNodes = null);

/// <summary>
/// FileCount and TotalSize are non-nullable without defaults, so missing values read as 0; Locales
/// and DefaultLocale fall back to null when the manifest has none.
/// </summary>
public sealed record GameManifestDto(
    string Version,
    string Executable,
    [property: JsonPropertyName("files_path")] string FilesPath,
    string? Notes,
    [property: JsonPropertyName("published_at")] DateTimeOffset? PublishedAt,
    [property: JsonPropertyName("file_count")] int FileCount,
    [property: JsonPropertyName("total_size")] long TotalSize,
    IReadOnlyList<ManifestFileDto> Files,
    IReadOnlyList<GameLocaleDto>? Locales = null,
    [property: JsonPropertyName("default_locale")] string? DefaultLocale = null);

/// <summary>
/// IsDefault falls back to false when is_default is missing.
/// </summary>
public sealed record GameLocaleDto(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("is_default")] bool IsDefault = false);

/// <summary>
/// RefreshSeconds and SupportUrl carry no explicit name and bind to refresh_seconds and support_url
/// through the naming policy.
/// </summary>
public sealed record HomeDto(
    int RefreshSeconds,
    string? SupportUrl,
    IReadOnlyList<HomeSectionDto> Sections);

/// <summary>
/// Items is kept as a raw JsonElement, so its shape is not fixed here and must be read separately;
/// being nullable, it stays null when items is absent or null.
/// </summary>
public sealed record HomeSectionDto(
    [property: JsonPropertyName("id")] long Id,
    [property: JsonPropertyName("type")] string Type,
    [property: JsonPropertyName("title")] string? Title,
    [property: JsonPropertyName("image_url")] string? ImageUrl,
    [property: JsonPropertyName("items")] JsonElement? Items,
    [property: JsonPropertyName("thumbnail_url")] string? ThumbnailUrl = null,
    [property: JsonPropertyName("url")] string? Url = null,
    [property: JsonPropertyName("background")] string? Background = null,
    [property: JsonPropertyName("text")] string? Text = null);

/// <summary>
/// Plain title and URL pair; with no explicit names, the policy keeps them as title and url.
/// </summary>
public sealed record LinkListItemDto(string Title, string Url);

public sealed record AnnouncementDto(
    [property: JsonPropertyName("id")] long Id,
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("category")] string Category,
    [property: JsonPropertyName("image_url")] string? ImageUrl,
    [property: JsonPropertyName("published_at")] DateTimeOffset? PublishedAt,
    [property: JsonPropertyName("url")] string Url);

public sealed record ShortcutDto(
    [property: JsonPropertyName("id")] long Id,
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("subtitle")] string? Subtitle,
    [property: JsonPropertyName("icon_url")] string? IconUrl,
    [property: JsonPropertyName("url")] string Url);

/// <summary>
/// Views is a non-nullable count, so a missing views value reads as 0.
/// </summary>
public sealed record AddonDto(
    [property: JsonPropertyName("id")] long Id,
    [property: JsonPropertyName("region_code")] string RegionCode,
    [property: JsonPropertyName("type")] int Type,
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("description")] string? Description,
    [property: JsonPropertyName("image_url")] string? ImageUrl,
    [property: JsonPropertyName("published_at")] DateTimeOffset? PublishedAt,
    [property: JsonPropertyName("views")] long Views,
    [property: JsonPropertyName("url")] string Url);

/// <summary>
/// Three addon lists arrive together in one response, which the context reads wrapped in
/// DataEnvelope.
/// </summary>
public sealed record AddonHighlightsDto(
    [property: JsonPropertyName("highlighted")] IReadOnlyList<AddonDto> Highlighted,
    [property: JsonPropertyName("popular")] IReadOnlyList<AddonDto> Popular,
    [property: JsonPropertyName("random")] IReadOnlyList<AddonDto> Random);

/// <summary>
/// Same paging layout as NewsPageDto, with addon items under data and nullable counters.
/// </summary>
public sealed record AddonPageDto(
    IReadOnlyList<AddonDto> Data,
    [property: JsonPropertyName("current_page")] int? CurrentPage,
    [property: JsonPropertyName("last_page")] int? LastPage,
    [property: JsonPropertyName("per_page")] int? PerPage,
    int? Total);

/// <summary>
/// Sha256 arrives as text beside SizeBytes for the archive at DownloadUrl; this record only carries
/// them and checks neither.
/// </summary>
public sealed record AddonDownloadDto(
    [property: JsonPropertyName("addon_id")] long AddonId,
    [property: JsonPropertyName("archive_path")] string ArchivePath,
    [property: JsonPropertyName("size_bytes")] long SizeBytes,
    [property: JsonPropertyName("sha256")] string Sha256,
    [property: JsonPropertyName("download_url")] string DownloadUrl);

/// <summary>
/// IsDefault falls back to false when is_default is missing.
/// </summary>
public sealed record LanguageDto(
    [property: JsonPropertyName("code")] string Code,
    [property: JsonPropertyName("native")] string Native,
    [property: JsonPropertyName("is_default")] bool IsDefault = false);

/// <summary>
/// Four optional string-to-string maps under exact, normalized, contains and regex; any map absent
/// from the JSON stays null rather than empty, so readers must handle null.
/// </summary>
public sealed record LanguagePackKeysDto(
    [property: JsonPropertyName("exact")] IReadOnlyDictionary<string, string>? Exact = null,
    [property: JsonPropertyName("normalized")] IReadOnlyDictionary<string, string>? Normalized = null,
    [property: JsonPropertyName("contains")] IReadOnlyDictionary<string, string>? Contains = null,
    [property: JsonPropertyName("regex")] IReadOnlyDictionary<string, string>? Regex = null);

/// <summary>
/// Two optional string maps under short and long, each null when absent.
/// </summary>
public sealed record LanguagePackResponsesDto(
    [property: JsonPropertyName("short")] IReadOnlyDictionary<string, string>? Short = null,
    [property: JsonPropertyName("long")] IReadOnlyDictionary<string, string>? Long = null);

/// <summary>
/// Keys and Responses both default to null, so a pack carrying only code still reads.
/// </summary>
public sealed record LanguagePackDto(
    [property: JsonPropertyName("code")] string Code,
    [property: JsonPropertyName("keys")] LanguagePackKeysDto? Keys = null,
    [property: JsonPropertyName("responses")] LanguagePackResponsesDto? Responses = null);

/// <summary>
/// AOT-safe конфигурация сериализации – все
/// типы ответов / запросов перечислены явно через
/// <see cref="JsonSerializableAttribute"/>.
/// </summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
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
