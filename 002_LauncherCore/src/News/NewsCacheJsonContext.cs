using System.Text.Json;
using System.Text.Json.Serialization;

namespace Launcher.Core.News;

/// <summary>
/// Source-generated context for the news page round-tripped through the
/// on-disk JSON cache. Property names use <c>JsonKnownNamingPolicy.SnakeCaseLower</c>.
/// </summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower)]
[JsonSerializable(typeof(CachedNewsPage))]
internal sealed partial class NewsCacheJsonContext : JsonSerializerContext;
