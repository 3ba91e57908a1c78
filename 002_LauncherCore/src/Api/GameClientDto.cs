using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

/// <summary>
/// A selectable install target. <c>Slug</c> stays empty for the synthetic fallback.
/// </summary>
public sealed record GameClientDto(
    string Slug,
    string Name,
    string Description,
    string Folder,
    bool IsDefault,
    string Version,
    int FileCount,
    long TotalSize,
    DateTimeOffset? PublishedAt,
    IReadOnlyList<GameLocaleDto> Locales = null,
    string DefaultLocale = null,
    bool Legacy = false)
{
    /// <summary>The synthetic client used when no other client is available.</summary>
    public static GameClientDto Fallback { get; } =
        new(string.Empty, "Fenrinex Zone", null, "Game", true, null, 0, 0, null);

    /// <summary>
    /// Replaces record equality so Locales compare by element rather than by list reference, and a
    /// null list equals an empty one. Without it, two clients deserialized from identical JSON
    /// would differ.
    /// </summary>
    public bool Equals(GameClientDto other) =>
        other is not null
        && Slug == other.Slug
        && Name == other.Name
        && Description == other.Description
        && Folder == other.Folder
        && IsDefault == other.IsDefault
        && Version == other.Version
        && FileCount == other.FileCount
        && TotalSize == other.TotalSize
        && PublishedAt == other.PublishedAt
        && DefaultLocale == other.DefaultLocale
        && Legacy == other.Legacy
        && (Locales ?? Array.Empty<GameLocaleDto>()).SequenceEqual(other.Locales ?? Array.Empty<GameLocaleDto>());

    /// <summary>
    /// Hashes only Slug, Version and Legacy, all of which Equals also compares, so equal clients
    /// still hash alike. Keep any field added here inside Equals too.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(Slug, Version, Legacy);

    /// <summary>True for the always-present synthetic <see cref="Fallback"/>.</summary>
    public bool IsFallback => Slug.Length == 0;
}
