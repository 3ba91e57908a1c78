using System.Text.Json.Serialization;

using Launcher.Core.Api;

namespace Launcher.Core.Addons;

/// <summary>
/// Un addon tal y como figura en una instalación del juego: qué es, qué versión
/// y qué carpetas deja en la instalación.
/// </summary>
public sealed record InstalledAddon(
    [property: JsonPropertyName("slug")] string Slug,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("version")] string Version,
    [property: JsonPropertyName("installed_at")] DateTimeOffset InstalledAt,
    [property: JsonPropertyName("folders")] IReadOnlyList<string> Folders);

/// <summary>
/// Resultado de una instalación.
/// </summary>
public enum AddonInstallOutcome
{
    /// <summary>El fichero está instalado en la carpeta del juego.</summary>
    Installed,

    /// <summary>Anotado sin tocar el juego.</summary>
    Saved,

    /// <summary>Descarga externa: abierta en el navegador.</summary>
    OpenInBrowser,
}
