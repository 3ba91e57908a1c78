using System;
using System.Collections.Generic;

namespace Launcher.Core.Api;

/// <summary>
/// One catalog listing; the optional trailing members are left null unless the response supplies
/// them, so null means not returned rather than false or empty.
/// </summary>
public sealed record AddonDto(
    long Id,
    string Slug,
    string Name,
    string ShortDescription,
    string CoverUrl,
    AddonCategoryDto Category,
    string Version,
    string Author,
    int Price,
    bool IsFree,
    bool IsFeatured,
    int DownloadsCount,
    double? RatingAverage,
    int RatingsCount,
    DateTimeOffset? PublishedAt,
    string? WebUrl = null,
    // Возвращаются только в /catalog/items/{slug}; для элементов списка не заполняются.
    string? DescriptionHtml = null,
    string? CompatibilityHtml = null,
    IReadOnlyList<string>? Images = null,
    IReadOnlyList<AddonChangelogDto>? Changelogs = null,
    bool? HasDownload = null,
    // Авторизованно-зависимые поля (заполняются только с Bearer):
    // Acquired = есть право на форк (успешный платёж или бесплатное "получение");
    // UserRating (1..5 или null) — оценка текущего пользователя на бэкенде.
    bool? Acquired = null,
    int? UserRating = null);

/// <summary>
/// One page of listings; Meta carries the paging data for Data.
/// </summary>
public sealed record AddonPageDto(
    IReadOnlyList<AddonDto> Data,
    PageMetaDto Meta);

/// <summary>
/// Highlight groups, each an independent list, so one add-on may appear in several.
/// </summary>
public sealed record AddonHighlightsDto(
    IReadOnlyList<AddonDto> Featured,
    IReadOnlyList<AddonDto> MostDownloaded,
    IReadOnlyList<AddonDto> Newest,
    IReadOnlyList<AddonDto> TopRated,
    IReadOnlyList<AddonDto> Top);
