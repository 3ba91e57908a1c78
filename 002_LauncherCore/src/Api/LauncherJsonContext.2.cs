using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

// SnakeCaseLower maps names such as CrystalsBalance to crystals_balance, both when reading and
// when writing. WhenWritingNull drops null properties from outgoing bodies, which is what lets
// UpdateProfileRequestDto send only the fields that were set. A type not listed below has no
// generated metadata, so serializing it through this context fails at runtime.
[JsonSourceGenerationOptions(
    PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(LoginRequestDto))]
[JsonSerializable(typeof(UpdateProfileRequestDto))]
[JsonSerializable(typeof(ChangePasswordRequestDto))]
[JsonSerializable(typeof(LoginResponseDto))]
[JsonSerializable(typeof(DataEnvelope<UserDto>))]
[JsonSerializable(typeof(DataEnvelope<NewsItemDto>))]
[JsonSerializable(typeof(DataEnvelope<System.Collections.Generic.List<NewsCategoryDto>>))]
[JsonSerializable(typeof(NewsPageDto))]
[JsonSerializable(typeof(LauncherVersionDto))]
[JsonSerializable(typeof(ApiErrorDto))]
[JsonSerializable(typeof(HomeDto))]
[JsonSerializable(typeof(System.Collections.Generic.List<NewsItemDto>))]
[JsonSerializable(typeof(System.Collections.Generic.List<AnnouncementDto>))]
[JsonSerializable(typeof(System.Collections.Generic.List<ShortcutDto>))]
[JsonSerializable(typeof(System.Collections.Generic.List<AddonDto>))]
[JsonSerializable(typeof(DataEnvelope<AddonHighlightsDto>))]
[JsonSerializable(typeof(DataEnvelope<AddonDto>))]
[JsonSerializable(typeof(AddonPageDto))]
[JsonSerializable(typeof(AddonDownloadDto))]
[JsonSerializable(typeof(DataEnvelope<System.Collections.Generic.List<DownloadNodeDto>>))]
[JsonSerializable(typeof(DataEnvelope<System.Collections.Generic.List<GameClientDto>>))]
[JsonSerializable(typeof(GameManifestDto))]
[JsonSerializable(typeof(DataEnvelope<System.Collections.Generic.List<LanguageDto>>))]
[JsonSerializable(typeof(DataEnvelope<LanguagePackDto>))]
public sealed partial class LauncherJsonContext : JsonSerializerContext
{
}
