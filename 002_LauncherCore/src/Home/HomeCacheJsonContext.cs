using System.Text.Json.Serialization;

namespace Launcher.Core.Home;

/// <summary>
/// Source-generated context for the home page kept in the on-disk JSON cache.
/// </summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower)]
[JsonSerializable(typeof(CachedHome))]
internal sealed partial class HomeCacheJsonContext : JsonSerializerContext;
