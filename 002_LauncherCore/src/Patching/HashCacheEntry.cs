using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Launcher.Core.Patching;

/// <summary>
/// Una huella <c>sha256</c> por fichero, con su tamaño y su tiempo de escritura para
/// saber si ha cambiado o no.
/// </summary>
internal sealed record HashCacheEntry(long Size, long LastWriteTicks, string Sha256);

/// <summary>
/// Serializado por generación de código, nunca por reflexión.
/// </summary>
[JsonSerializable(typeof(Dictionary<string, HashCacheEntry>))]
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
internal sealed partial class HashCacheJsonContext : JsonSerializerContext;
