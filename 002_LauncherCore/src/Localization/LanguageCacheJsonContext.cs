using System.Text.Json.Serialization;
using Launcher.Core.Api;

namespace Launcher.Core.Localization;

[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower)]
[JsonSerializable(typeof(CachedLanguageList))]
[JsonSerializable(typeof(LanguagePackDto))]
internal sealed partial class LanguageCacheJsonContext : JsonSerializerContext
{
}
