using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

// Native AOT requires source-generated JSON. We declare every DTO that
// crosses the API boundary here so the compiler emits strongly-typed
// serializer/deserializer code paths instead of reflection. Adding a new
// DTO? Register it on this context or the AOT trim/publish step will fail.
//
// Convention: API uses snake_case (1.0 spec); SnakeCaseLower matches.
[JsonSourceGenerationOptions(
    PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
// Request bodies we send.
[JsonSerializable(typeof(LoginRequestDto))]
[JsonSerializable(typeof(UpdateProfileRequestDto))]
[JsonSerializable(typeof(ChangePasswordRequestDto))]

// Response bodies we read.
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

// Signed GameManifest = data.download_nodes[].game_client.{files,requires}.
[JsonSerializable(typeof(DataEnvelope<List<DownloadNodeDto>>))]
[JsonSerializable(typeof(DataEnvelope<List<GameClientDto>>))]
[JsonSerializable(typeof(GameManifestDto))]
[JsonSerializable(typeof(DataEnvelope<List<LanguageDto>>))]
[JsonSerializable(typeof(DataEnvelope<LanguagePackDto>))]
public sealed partial class LauncherJsonContext : JsonSerializerContext
{
}
