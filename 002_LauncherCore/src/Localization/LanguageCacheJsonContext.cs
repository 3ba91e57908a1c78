namespace Launcher.Core.Localization
{
    using global::System.Text.Json.Serialization;

    [JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower)]
    [JsonSerializable(typeof(global::Launcher.Core.Localization.CachedLanguageList))]
    [JsonSerializable(typeof(global::Launcher.Core.Api.LanguagePackDto))]
    internal sealed partial class LanguageCacheJsonContext : JsonSerializerContext
    {
    }
}
