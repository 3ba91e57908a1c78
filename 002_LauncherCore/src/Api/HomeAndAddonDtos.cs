/*
 * Records that hold JSON payloads for home sections, announcements, shortcuts, addon categories
 * and addon changelogs. Optional fields are nullable members.
 */
using System.Collections.Concurrent;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Api;

public sealed record HomeSectionDto(
    long Id,
    string Type,
    string? Title,
    string? Subtitle,
    JsonElement? Items,
    string? Body,
    string? ImageUrl,
    string? Url,
    string? ButtonLabel);

public sealed record AnnouncementDto(
    long Id,
    string Kind,
    string Level,
    string Title,
    string Body,
    string? ImageUrl,
    string? Url,
    string? ButtonLabel,
    DateTimeOffset? StartsAt,
    DateTimeOffset? EndsAt,
    bool IsUpcoming);

public sealed record ShortcutDto(
    string Label,
    string? Description,
    string? Icon,
    string Action,
    string? Section,
    string? Url);

public sealed record AddonCategoryDto(long Id, string Slug, string Name);
/// <summary>
/// Date is kept as a string and is not parsed into a date type.
/// </summary>
public sealed record AddonChangelogDto(string Title, string Description, string Date);
