using System.Text.Json.Serialization;

using Launcher.Core.Api;

namespace Launcher.Core.Addons;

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
