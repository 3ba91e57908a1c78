using System;
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

/// <summary>
/// One locale of a game client.
/// </summary>
public sealed record GameLocaleDto(
    String Code,
    String Name,
    Int32 FileCount,
    Int64 TotalSize);
