namespace Launcher.App.Services;

/// <summary>Configuración del auto-actualizador (Velopack).</summary>
public sealed class UpdateOptions
{
    /// <summary>
    /// Configuration section read for the update source.
    /// </summary>
    public const string SectionName = "Updates";

    /// <summary>URL de origen de las actualizaciones.</summary>
    public string? Url { get; set; }
}
