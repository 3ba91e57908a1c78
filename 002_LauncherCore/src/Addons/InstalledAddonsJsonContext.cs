using System.Text.Json.Serialization;

namespace Launcher.Core.Addons;

/// <summary>
/// Source-generated context for the index of installed add-ons (slug, name, version, folders,
/// installed_at).
/// </summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower)]
[JsonSerializable(typeof(List<InstalledAddon>))]
internal sealed partial class InstalledAddonsJsonContext : JsonSerializerContext;
