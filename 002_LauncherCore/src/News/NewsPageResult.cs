using Launcher.Core.Api;

namespace Launcher.Core.News;

/// <summary>Noticias ya resueltas para mostrar. <see cref="IsFromCache"/> existe porque el llamador tiene que saber si puede
/// fiarse de la lista o debe avisar de que es de hace rato.</summary>
public sealed record NewsPageResult(NewsPageDto Page, bool IsFromCache);

/// <summary>Lo que se persiste: la página de noticias de un idioma junto con su ETag.</summary>
internal sealed record CachedNewsPage(string Language, string? ETag, NewsPageDto Page);
