namespace Launcher.Core.Api;

// Source-generated JSON metadata for every API request and response shape; serializing a type not
// listed here through this context fails at run time, so each new DTO or envelope variant must get
// its own JsonSerializable entry. Each closed generic is separate: DataEnvelope<UserDto> does not
// cover DataEnvelope<List<UserDto>>. Property names are written and matched in lower snake case,
// so a property AvatarUrl maps to "avatar_url"; renaming a C# property changes the wire name
// unless it carries an explicit JsonPropertyName. Null properties are left out when writing, so a
// request DTO can send only the fields that are set, as a partial profile update would need, but
// the service then cannot tell an omitted field from a null one. Only nulls are dropped; zero,
// false and empty strings are still written.
[global::System.Text.Json.Serialization.JsonSourceGenerationOptions(PropertyNamingPolicy = global::System.Text.Json.Serialization.JsonKnownNamingPolicy.SnakeCaseLower, DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.LoginRequestDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.UpdateProfileRequestDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.ChangePasswordRequestDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.LoginResponseDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.UserDto>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.NewsItemDto>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsCategoryDto>>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.NewsPageDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.LauncherVersionDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.ApiErrorDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.HomeDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.NewsItemDto>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.AnnouncementDto>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.ShortcutDto>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Launcher.Core.Api.AddonDto>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.AddonHighlightsDto>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.AddonDto>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.AddonPageDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.AddonDownloadDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.DownloadNodeDto>>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.GameClientDto>>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.GameManifestDto))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.DataEnvelope<global::System.Collections.Generic.List<global::Launcher.Core.Api.LanguageDto>>))]
[global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Launcher.Core.Api.DataEnvelope<global::Launcher.Core.Api.LanguagePackDto>))]
public sealed partial class LauncherJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext
{
}
