using Launcher.Core.Resources;
using NorneTia.Services.Api;

namespace NorneTia.Services.News;

/// <summary>Fetches the news feed from the launcher API and publishes it via
/// YamlResource's snapshot mechanism so the dashboard can bind to a typed list.</summary>
public sealed class NewsResource : YamlResource
{
    public NewsResource(ApiClient client, Botde botde)
        : base("News")
    {
        // This is the same empty-list YAML that FetchAsync returns for an empty feed.
        BuiltinFallback = @"
news: []
";
        // The load runs without being awaited. With throwOnError false, a failed fetch does not
        // throw here.
        _ = Load(async ct => await FetchAsync(client, ct), botde, throwOnError: false);

        // Bring the stored /news reload key up to date without waiting for the next 15-min tick.
        _ = client.FetchConfigAsync(CancellationToken.None);
    }

    private async Task<string> FetchAsync(ApiClient client, CancellationToken ct)
    {
        var news = await client.FetchNewsAsync(ct);
        // An empty feed yields exactly the fallback document.
        if (news.Count == 0) return "news: []\n";
        var lines = new System.Text.StringBuilder("news:\n");
        foreach (var n in news)
        {
            // JSON-escape string values so quotes/newlines from the API don't break YAML.
            lines.Append("  - { id: \"").Append(JsonString(n.Id))
                 .Append("\", title: \"").Append(JsonString(n.Title))
                 .Append("\", date: \"").Append(JsonString(n.Date))
                 .Append("\", type: \"").Append(JsonString(n.Type))
                 .Append("\", category: \"").Append(CategoryToString(n.Category))
                 .Append("\", featured: ").Append(n.Featured ? "true" : "false");
            // Optional keys are omitted entirely rather than written as empty strings.
            if (!string.IsNullOrEmpty(n.Image)) lines.Append(", image: \"").Append(JsonString(n.Image)).Append('"');
            if (!string.IsNullOrEmpty(n.Link))  lines.Append(", link: \"").Append(JsonString(n.Link!)).Append('"');
            lines.AppendLine(" }");
        }
        return lines.ToString();
    }

    /// <summary>
    /// Only quote, backslash, \n, \r and \t are escaped, so other characters pass through
    /// unchanged. For example, a"b becomes a\"b.
    /// </summary>
    private static string JsonString(string s)
    {
        var sb = new System.Text.StringBuilder();
        foreach (var c in s)
        {
            switch (c)
            {
                case '"':  sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:   sb.Append(c); break;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Explicit names keep the YAML values fixed even if the enum is renamed. Any undefined value
    /// falls back to "Outro".
    /// </summary>
    private static string CategoryToString(NewsCategory c) => c switch
    {
        NewsCategory.Outro        => "Outro",
        NewsCategory.Evento       => "Evento",
        NewsCategory.Atualizacao   => "Atualizacao",
        NewsCategory.Manutencao   => "Manutencao",
        NewsCategory.Patch        => "Patch",
        NewsCategory.Aviso        => "Aviso",
        NewsCategory.Comunidade   => "Comunidade",
        _ => "Outro"
    };
}
