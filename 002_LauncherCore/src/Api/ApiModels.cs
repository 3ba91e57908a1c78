/*
 * Records describing game manifests, language packs and paged news and add-on queries exchanged
 * with the API; attributes bind snake_case JSON names such as files_path to their properties, and
 * the query records supply paging defaults (page 1, nine news items or twelve add-ons per page).
 */
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

/// <summary>
/// Locales and DefaultLocale default to null, so a manifest without locale data still constructs.
/// </summary>
public sealed record GameManifestDto(
    string Version,
    string Executable,
    [property: JsonPropertyName("files_path")] string FilesPath,
    string Notes,
    [property: JsonPropertyName("published_at")] DateTimeOffset? PublishedAt,
    [property: JsonPropertyName("file_count")] int FileCount,
    [property: JsonPropertyName("total_size")] long TotalSize,
    IReadOnlyList<ManifestFileDto> Files,
    IReadOnlyList<GameLocaleDto>? Locales = null,
    [property: JsonPropertyName("default_locale")] string? DefaultLocale = null);

public sealed record LanguageDto(
    string Code,
    string Name,
    [property: JsonPropertyName("strings_count")] int StringsCount,
    [property: JsonPropertyName("updated_at")] DateTimeOffset? UpdatedAt);

public sealed record LanguagePackDto(
    string Code,
    string Name,
    Dictionary<string, string> Strings,
    [property: JsonPropertyName("updated_at")] DateTimeOffset? UpdatedAt);

public sealed record NewsQuery(
    int Page = 1,
    int PerPage = 9,
    string? Category = null,
    bool? Featured = null);

public sealed record AddonQuery(
    int Page = 1,
    int PerPage = 12,
    string? Search = null,
    string? Sort = null);

/// <summary>
/// The class constraint lets Value be a nullable reference, carried alongside the ETag and the
/// NotModified flag.
/// </summary>
public sealed record ConditionalResponse<T>(T? Value, string? ETag, bool NotModified) where T : class;
