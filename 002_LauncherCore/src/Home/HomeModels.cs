using System;
using System.Collections.Generic;
using Launcher.Core.Api;

namespace Launcher.Core.Home;

/// <summary>Одна секция домашней страницы, готовая для UI.</summary>
/// <param name="Id">Идентификатор секции.</param>
/// <param name="Kind">Тип секции.</param>
/// <param name="Title">Заголовок.</param>
/// <param name="Subtitle">Подзаголовок.</param>
/// <param name="News">Новости для <see cref="HomeSectionKind.News"/>.</param>
/// <param name="Announcements">Объявления для <see cref="HomeSectionKind.Announcements"/>.</param>
/// <param name="Addons">Аддоны для <see cref="HomeSectionKind.Addons"/>.</param>
/// <param name="Shortcuts">Ссылки для <see cref="HomeSectionKind.Shortcuts"/>.</param>
/// <param name="Body">Текст секции.</param>
/// <param name="ImageUrl">URL картинки.</param>
/// <param name="Url">URL внешней ссылки.</param>
/// <param name="ButtonLabel">Подпись кнопки.</param>
public sealed record HomeSection(
    long Id,
    HomeSectionKind Kind,
    string Title,
    string Subtitle,
    IReadOnlyList<NewsItemDto> News,
    IReadOnlyList<AnnouncementDto> Announcements,
    IReadOnlyList<AddonDto>? Addons,
    IReadOnlyList<ShortcutDto>? Shortcuts,
    string? Body = null,
    string? ImageUrl = null,
    string? Url = null,
    string? ButtonLabel = null);

/// <summary>Полный домашний контент.</summary>
/// <param name="Sections">Список секций.</param>
/// <param name="RefreshInterval">Рекомендованный интервал обновления.</param>
/// <param name="SupportUrl">URL поддержки.</param>
/// <param name="IsFromCache"><c>true</c>, если контент взят из локального кэша.</param>
/// <param name="Changed"><c>false</c>, если контент не изменился.</param>
public sealed record HomeResult(
    IReadOnlyList<HomeSection> Sections,
    TimeSpan RefreshInterval,
    string? SupportUrl,
    bool IsFromCache,
    bool Changed);

/// <summary>Запись локального кэша домашнего контента.</summary>
/// <param name="Language">Язык, по которому кэш считается валидным.</param>
/// <param name="ETag">ETag последнего успешного ответа.</param>
/// <param name="Home">Ответ сервера.</param>
internal sealed record CachedHome(string Language, string? ETag, HomeDto Home);
