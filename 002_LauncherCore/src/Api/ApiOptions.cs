using System.ComponentModel.DataAnnotations;

namespace Launcher.Core.Api;

/// <summary>
/// The launcher's HTTP API (<c>Api</c> section).
/// </summary>
public sealed class ApiOptions
{
    /// <summary>
    /// Every API path is relative to this address, so it ends in a slash.
    /// </summary>
    [Required]
    public Uri BaseUrl { get; set; } = null!;

    /// <summary>
    /// Lets plain http through for the API, download nodes, images and links; off outside
    /// development.
    /// </summary>
    public bool AllowInsecureHttp { get; set; }

    /// <summary>
    /// Time allowed for each attempt of an API call.
    /// </summary>
    [Range(1, 300)]
    public int TimeoutSeconds { get; set; } = 10;
}
