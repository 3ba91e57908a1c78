using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

/// <summary>
/// A download node the launcher can fetch game files from.
/// </summary>
public sealed record DownloadNodeDto(
    long Id,
    string Name,
    string Region,
    string CountryCode,
    string BaseUrl,
    bool IsDefault);
