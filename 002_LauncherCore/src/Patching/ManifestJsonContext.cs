namespace Launcher.Core.Patching
{
    /// <summary>
    /// Source-generated JSON type metadata for AOT / trimming-safe serialization.
    /// </summary>
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::Launcher.Core.Patching.ManifestDocument))]
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(WriteIndented = true, PropertyNamingPolicy = global::System.Text.Json.Serialization.JsonKnownNamingPolicy.SnakeCaseLower, DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    public sealed partial class ManifestJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
    }
}
