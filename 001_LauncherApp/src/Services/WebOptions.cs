using System.ComponentModel.DataAnnotations;

namespace Launcher.App.Services;

/// <summary>Opciones del portal web (<c>Web</c>).</summary>
public sealed class WebOptions
{
    /// <summary>
    /// Configuration section bound to these options.
    /// </summary>
    public const string SectionName = "Web";

    /// <summary>
    /// Validated at startup, so a missing base URL stops the host before any page is opened.
    /// </summary>
    [Required]
    public required Uri BaseUrl { get; set; }

    /// <summary>Ruta relativa del formulario de registro de cuenta.</summary>
    public string RegisterPath { get; set; } = "register";

    public string RecoverAccountPath { get; set; } = "recover-account";

    /// <summary>URL absoluta del registro.</summary>
    public string RegisterUrl => new Uri(BaseUrl, RegisterPath).AbsoluteUri;
}
