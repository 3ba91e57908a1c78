using System.Text.Json.Serialization;

namespace Launcher.Core.Patching;

/// <summary>
/// Source-generated JSON type metadata for AOT / trimming-safe serialization.
/// </summary>
[JsonSerializable(typeof(ManifestDocument))]
[JsonSourceGenerationOptions(WriteIndented = true, PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
public sealed partial class ManifestJsonContext : JsonSerializerContext
{
}
