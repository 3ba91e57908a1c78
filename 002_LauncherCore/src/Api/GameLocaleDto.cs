using System;
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

/// <summary>
/// One locale of a game client.
/// </summary>
public sealed record GameLocaleDto(
    string Code,
    string Name,
    int FileCount,
    long TotalSize);
