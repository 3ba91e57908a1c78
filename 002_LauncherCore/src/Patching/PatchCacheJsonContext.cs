using System.Text.Json.Serialization;
using Launcher.Core.Api;

namespace Launcher.Core.Patching;

/// <summary>AOT-safe JSON context for locally cached patch data (download nodes, game list).</summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower)]
[JsonSerializable(typeof(GameManifestDto))]
[JsonSerializable(typeof(List<DownloadNodeDto>))]
[JsonSerializable(typeof(List<GameClientDto>))]
internal sealed partial class PatchCacheJsonContext : JsonSerializerContext;
