using System;
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

/// <summary>
/// One file of the game manifest, with its optional locale and install-once flag.
/// </summary>
public sealed record ManifestFileDto(
    string Path,
    long Size,
    string Sha256,
    string Locale = null,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    bool InstallOnce = false);
