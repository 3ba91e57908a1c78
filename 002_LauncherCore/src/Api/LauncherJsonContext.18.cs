using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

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
public sealed partial class LauncherJsonContext : JsonSerializerContext
{
}
