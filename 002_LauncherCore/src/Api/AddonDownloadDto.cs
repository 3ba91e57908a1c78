using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

/// <summary>
/// A single downloadable asset of an add-on release.
/// </summary>
public sealed record AddonDownloadDto(
    string Kind,
    string Url,
    string FileName,
    int DownloadsCount);
