using System;
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

/// <summary>
/// One file of the game manifest, with its optional locale and install-once flag.
/// </summary>
public sealed record ManifestFileDto(
    String Path,
    Int64 Size,
    String Sha256,
    String Locale = null,
    [property: JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    Boolean InstallOnce = false);
