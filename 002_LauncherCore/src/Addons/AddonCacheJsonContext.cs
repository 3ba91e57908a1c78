using System.Text.Json.Serialization;
using Launcher.Core.Api;

namespace Launcher.Core.Addons;

[JsonSerializable(typeof(CachedAddonHighlights))]
[JsonSerializable(typeof(CachedAddonDetail))]
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower)]
internal sealed partial class AddonCacheJsonContext : JsonSerializerContext;
