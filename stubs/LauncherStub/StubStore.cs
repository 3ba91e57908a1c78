// Stand-in for the launcher's HTTP API: the data file, the state kept while it runs (tokens,
// profile changes, avatars, downloads) and the JSON answers built from them (local testing only).
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace LauncherStub;

/// <summary>
/// Reads the JSON data file once in the constructor, then builds JSON answers from its records by
/// deep-cloning chosen members with Pick and Copy. The constructor also works out each game
/// client's file bytes and lowercase SHA-256 hex. It keys them by client slug and by the path
/// clients/slug/version/file, and builds add-on zips named slug-version.zip. Client, Manifest and
/// Locales look files up by slug in ClientFiles, which the constructor fills. Tokens, Failures and
/// Avatars start empty and are filled by callers. Page counts pages from 1, so 25 items at 10 per
/// page give three pages, and an empty list still reports one.
/// </summary>
public sealed record GameFile(string Path, byte[] Bytes, string Sha256, string? Locale, bool InstallOnce);

public sealed class StubStore
{
    public readonly JsonObject Data;
    // Token -> (user id, expiry).
    public readonly Dictionary<string, (long UserId, DateTimeOffset ExpiresAt)> Tokens = new();
    // Failed sign-ins per email, for the 429 answer.
    public readonly Dictionary<string, List<DateTimeOffset>> Failures = new(StringComparer.OrdinalIgnoreCase);
    // Uploaded avatars by file name.
    public readonly Dictionary<string, (byte[] Bytes, string ContentType)> Avatars = new();
    // Game files by client slug, and every file by its node-relative path (files_path/path).
    public readonly Dictionary<string, List<GameFile>> ClientFiles = new();
    public readonly Dictionary<string, byte[]> NodeFiles = new(StringComparer.Ordinal);
    // Add-on zips by file name.
    public readonly Dictionary<string, byte[]> Zips = new(StringComparer.Ordinal);

    public StubStore(string dataFile)
    {
        Data = JsonNode.Parse(File.ReadAllText(dataFile))!.AsObject();
        foreach (var client in List("game_clients"))
        {
            var files = client["files"]!.AsArray().Select(f => f!.AsObject()).Select(f =>
            {
                var path = Str(f, "path")!;
                var bytes = StubAssets.GameFileBytes($"{Str(client, "slug")}/{Str(client, "version")}/{path}", f);
                return new GameFile(path, bytes, Convert.ToHexStringLower(SHA256.HashData(bytes)),
                    Str(f, "locale"), f["install_once"]?.GetValue<bool>() == true);
            }).ToList();
            ClientFiles[Str(client, "slug")!] = files;
            foreach (var file in files) NodeFiles[FilesPath(client) + "/" + file.Path] = file.Bytes;
        }
        foreach (var addon in List("addons")) Zips[ZipName(addon)] = StubAssets.AddonZip(addon);
    }

    public IEnumerable<JsonObject> List(string key) => Data[key]!.AsArray().Select(n => n!.AsObject());

    public JsonObject? Find(string key, string? slug) => List(key).FirstOrDefault(n => Str(n, "slug") == slug);

    public static string? Str(JsonNode? node, string key) =>
        node?[key] is JsonValue value && value.TryGetValue<string>(out var text) ? text : null;

    // Copies the named members that are present and not null.
    public static JsonObject Pick(JsonObject source, params string[] keys) => Copy(new JsonObject(), source, keys);

    public static JsonObject Copy(JsonObject target, JsonObject source, params string[] keys)
    {
        foreach (var key in keys)
            if (source[key] is { } value) target[key] = value.DeepClone();
        return target;
    }

    public static JsonObject Page(IEnumerable<JsonObject> items, int page, int perPage)
    {
        var all = items.ToList();
        return new JsonObject
        {
            ["data"] = new JsonArray(all.Skip((page - 1) * perPage).Take(perPage).ToArray<JsonNode?>()),
            ["meta"] = new JsonObject
            {
                ["current_page"] = page,
                ["last_page"] = Math.Max(1, (all.Count + perPage - 1) / perPage),
                ["per_page"] = perPage,
                ["total"] = all.Count,
            },
        };
    }

    // ---- Users ----

    public JsonObject User(JsonObject u)
    {
        var result = Pick(u, "id", "name", "nickname", "email", "avatar_url", "locale", "email_verified", "has_game_account", "member_since");
        result["addons_count"] = u["owned_addons"]!.AsArray().Count;
        return result;
    }

    public JsonObject? UserByEmail(string? email) =>
        List("users").FirstOrDefault(u => string.Equals(Str(u, "email"), email?.Trim(), StringComparison.OrdinalIgnoreCase));

    public JsonObject? UserByToken(string? token)
    {
        if (token is null || !Tokens.TryGetValue(token, out var entry) || entry.ExpiresAt < DateTimeOffset.UtcNow) return null;
        return List("users").FirstOrDefault(u => u["id"]!.GetValue<long>() == entry.UserId);
    }

    public static bool Owns(JsonObject? user, string slug) =>
        user?["owned_addons"]!.AsArray().Any(s => (string?)s == slug) == true;

    // ---- News ----

    public JsonObject News(JsonObject n, bool detail)
    {
        var slug = Str(n, "slug");
        var result = Pick(n, "id", "slug", "title", "excerpt", "featured", "published_at");
        result["image_url"] = $"/images/news-{slug}.png";
        result["categories"] = new JsonArray(n["categories"]!.AsArray()
            .Select(c => Find("news_categories", (string?)c)?.DeepClone()).Where(c => c is not null).ToArray());
        result["web_url"] = $"/news/{slug}";
        if (detail) Copy(result, n, "body_html");
        return result;
    }

    public IEnumerable<JsonObject> NewsList(string? category, bool? featured) => List("news")
        .Where(n => category is null || n["categories"]!.AsArray().Any(c => (string?)c == category))
        .Where(n => featured is null || n["featured"]?.GetValue<bool>() == featured)
        .OrderByDescending(n => DateTimeOffset.Parse(Str(n, "published_at")!))
        .Select(n => News(n, false));

    // ---- Add-ons ----

    public static string ZipName(JsonObject addon) => $"{Str(addon, "slug")}-{Str(addon, "version")}.zip";

    public JsonObject Addon(JsonObject a, bool detail, JsonObject? user)
    {
        var slug = Str(a, "slug")!;
        var result = Pick(a, "id", "slug", "name", "short_description");
        result["cover_url"] = $"/images/addon-{slug}.png";
        result["category"] = Find("addon_categories", Str(a, "category"))?.DeepClone();
        Copy(result, a, "version", "author", "price");
        result["is_free"] = a["price"]!.GetValue<int>() == 0;
        Copy(result, a, "is_featured", "downloads_count", "rating_average", "ratings_count", "published_at");
        result["web_url"] = $"/addons/{slug}";
        if (!detail) return result;
        Copy(result, a, "description_html", "compatibility_html");
        result["images"] = new JsonArray($"/images/addon-{slug}-1.png", $"/images/addon-{slug}-2.png");
        result["changelogs"] = a["changelogs"]?.DeepClone() ?? new JsonArray();
        result["has_download"] = a["folders"]!.AsArray().Count > 0;
        if (user is not null)
        {
            result["acquired"] = Owns(user, slug);
            if (user["ratings"]?[slug] is { } rating) result["user_rating"] = rating.DeepClone();
        }
        return result;
    }

    public IEnumerable<JsonObject> Addons(IEnumerable<JsonObject> source) => source.Select(a => Addon(a, false, null));

    public JsonObject Highlights()
    {
        var all = List("addons").ToList();
        JsonArray Rail(IEnumerable<JsonObject> items) => new(Addons(items.Take(10)).ToArray<JsonNode?>());
        double Rating(JsonObject a) => a["rating_average"]?.GetValue<double>() ?? 0;
        int Downloads(JsonObject a) => a["downloads_count"]!.GetValue<int>();
        return new JsonObject
        {
            ["featured"] = Rail(all.Where(a => a["is_featured"]?.GetValue<bool>() == true)),
            ["most_downloaded"] = Rail(all.OrderByDescending(Downloads)),
            ["newest"] = Rail(all.OrderByDescending(a => DateTimeOffset.Parse(Str(a, "published_at")!))),
            ["top_rated"] = Rail(all.Where(a => a["ratings_count"]!.GetValue<int>() > 0).OrderByDescending(Rating)),
            // "top": most votes weighted by rating.
            ["top"] = Rail(all.OrderByDescending(a => Rating(a) * a["ratings_count"]!.GetValue<int>())),
        };
    }

    // ---- Home ----

    public JsonObject Home()
    {
        var now = DateTimeOffset.UtcNow;
        var sections = new JsonArray();
        foreach (var s in List("home_sections"))
        {
            var section = Pick(s, "id", "type", "title", "subtitle", "body", "image_url", "url", "button_label");
            var type = Str(s, "type")!.ToLowerInvariant();
            if (s["news"] is JsonObject q)
            {
                var news = NewsList(Str(q, "category"), q["featured"]?.GetValue<bool>()).Take(q["limit"]?.GetValue<int>() ?? 3);
                section["items"] = new JsonArray(news.ToArray<JsonNode?>());
            }
            else if (s["addons"] is JsonArray slugs)
            {
                section["items"] = new JsonArray(Addons(slugs.Select(slug => Find("addons", (string?)slug)).OfType<JsonObject>()).ToArray<JsonNode?>());
            }
            else if (type is "announcements" or "events")
            {
                // Ended entries are dropped; is_upcoming is true until starts_at.
                var items = s["items"]!.AsArray().Select(i => i!.AsObject())
                    .Where(i => Str(i, "ends_at") is not { } end || DateTimeOffset.Parse(end) > now)
                    .Select(i =>
                    {
                        var item = (JsonObject)i.DeepClone();
                        item["is_upcoming"] = Str(i, "starts_at") is { } start && DateTimeOffset.Parse(start) > now;
                        return item;
                    });
                section["items"] = new JsonArray(items.ToArray<JsonNode?>());
            }
            else if (s["items"] is { } inline)
            {
                section["items"] = inline.DeepClone();
            }
            sections.Add(section);
        }
        var home = Pick(Data["home"]!.AsObject(), "refresh_seconds", "support_url");
        home["sections"] = sections;
        return home;
    }

    // ---- Game ----

    public static string FilesPath(JsonObject client) => $"clients/{Str(client, "slug")}/{Str(client, "version")}";

    // Each locale counts the shared files plus its own, as the launcher installs them.
    JsonArray Locales(JsonObject client)
    {
        var files = ClientFiles[Str(client, "slug")!];
        return new JsonArray(client["locales"]!.AsArray().Select(l =>
        {
            var code = Str(l, "code");
            var mine = files.Where(f => f.Locale is null || f.Locale == code).ToList();
            return (JsonNode)new JsonObject
            {
                ["code"] = code, ["name"] = Str(l, "name"),
                ["file_count"] = mine.Count, ["total_size"] = mine.Sum(f => (long)f.Bytes.Length),
            };
        }).ToArray());
    }

    public JsonObject Client(JsonObject c)
    {
        var files = ClientFiles[Str(c, "slug")!];
        var result = Pick(c, "slug", "name", "description", "folder", "is_default", "version");
        result["file_count"] = files.Count;
        result["total_size"] = files.Sum(f => (long)f.Bytes.Length);
        Copy(result, c, "published_at");
        result["locales"] = Locales(c);
        Copy(result, c, "default_locale", "legacy");
        return result;
    }

    public JsonObject Manifest(JsonObject c)
    {
        var files = ClientFiles[Str(c, "slug")!];
        var result = Pick(c, "version", "executable");
        result["files_path"] = FilesPath(c);
        Copy(result, c, "notes", "published_at");
        result["file_count"] = files.Count;
        result["total_size"] = files.Sum(f => (long)f.Bytes.Length);
        result["files"] = new JsonArray(files.Select(f =>
        {
            var entry = new JsonObject { ["path"] = f.Path, ["size"] = f.Bytes.Length, ["sha256"] = f.Sha256 };
            if (f.Locale is not null) entry["locale"] = f.Locale;
            if (f.InstallOnce) entry["install_once"] = true;
            return (JsonNode)entry;
        }).ToArray());
        result["locales"] = Locales(c);
        Copy(result, c, "default_locale");
        return result;
    }
}
