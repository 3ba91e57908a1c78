using System.Text.Json.Serialization;

namespace Launcher.Core.Patching;

/// <summary>AOT-safe JSON context for locally cached patch data (download nodes, game list).</summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower)]
[JsonSerializable(typeof(Launcher.Core.Api.GameManifestDto))]
[JsonSerializable(typeof(List<Launcher.Core.Api.DownloadNodeDto>))]
[JsonSerializable(typeof(List<Launcher.Core.Api.GameClientDto>))]
internal sealed partial class PatchCacheJsonContext : JsonSerializerContext;
