// Stand-in for the launcher's HTTP API, download nodes, add-on zips and images (local testing only).
// Layout: API under /api/, node files under /nodes/{id}/, zips under /files/addons/, images
// under /images/, uploaded avatars under /avatars/, the launcher's release feed under /releases/;
// any other GET is a plain web page.
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static LauncherStub.StubStore;

namespace LauncherStub;

public static class StubServer
{
    public const string DefaultUrl = "https://127.0.0.1:5443";

    // Builds the server; Program.cs runs it, tests can start it with --urls http://127.0.0.1:0.
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls(DefaultUrl);
        builder.WebHost.ConfigureKestrel(kestrel =>
            kestrel.ConfigureHttpsDefaults(https => https.ServerCertificate = StubAssets.Certificate()));
        var app = builder.Build();

        var store = new StubStore(Environment.GetEnvironmentVariable("STUB_DATA")
            ?? Path.Combine(AppContext.BaseDirectory, "stubdata.json"));
        // One request at a time: the in-memory state is not thread-safe and the files are small.
        var gate = new SemaphoreSlim(1);
        app.Use(async (context, next) =>
        {
            await gate.WaitAsync();
            try { await next(); } finally { gate.Release(); }
        });
        MapApi(app.MapGroup("/api"), store);
        MapFiles(app, store);
        return app;
    }

    static void MapApi(RouteGroupBuilder api, StubStore s)
    {
        api.MapPost("auth/login", async (HttpContext c) =>
        {
            var body = await ReadJson(c);
            string? email = Str(body, "email")?.Trim(), password = Str(body, "password"), code = Str(body, "code")?.Trim();
            var errors = new Dictionary<string, string[]>();
            if (string.IsNullOrEmpty(email)) errors["email"] = ["The email field is required."];
            if (string.IsNullOrEmpty(password)) errors["password"] = ["The password field is required."];
            if (errors.Count > 0) return Invalid(errors);

            // Five failures within a minute lock the email for the rest of that minute.
            var now = DateTimeOffset.UtcNow;
            var failures = s.Failures.TryGetValue(email!, out var list) ? list : s.Failures[email!] = [];
            failures.RemoveAll(t => t < now.AddMinutes(-1));
            if (failures.Count >= 5)
            {
                c.Response.Headers.RetryAfter = ((int)Math.Ceiling((failures[0].AddMinutes(1) - now).TotalSeconds)).ToString();
                return Error(429, "Too many sign-in attempts. Please wait and try again.");
            }

            var user = s.UserByEmail(email);
            if (user is null || Str(user, "password") != password)
            {
                failures.Add(now);
                return Invalid(new() { ["email"] = ["These credentials do not match our records."] });
            }
            if (Str(user, "two_factor_code") is { } expected)
            {
                if (string.IsNullOrEmpty(code))
                    return Invalid(new() { ["code"] = ["Enter the six-digit code from your authenticator app."] }, "Two-factor code required.");
                if (code != expected)
                {
                    failures.Add(now);
                    return Invalid(new() { ["code"] = ["The two-factor code is not valid."] });
                }
            }
            failures.Clear();
            var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(32));
            var expiresAt = now.AddDays(30);
            s.Tokens[token] = (user["id"]!.GetValue<long>(), expiresAt);
            return Reply(new JsonObject { ["token"] = token, ["token_type"] = "Bearer", ["expires_at"] = expiresAt, ["user"] = s.User(user) });
        });

        api.MapPost("auth/logout", (HttpContext c) =>
        {
            if (Auth(c, s) is null) return Unauthenticated();
            s.Tokens.Remove(BearerToken(c)!);
            return Results.NoContent();
        });

        api.MapGet("me", (HttpContext c) => Auth(c, s) is { } user ? Data(s.User(user)) : Unauthenticated());

        api.MapPatch("me", async (HttpContext c) =>
        {
            if (Auth(c, s) is not { } user) return Unauthenticated();
            var body = await ReadJson(c);
            var name = (Str(body, "name") ?? Str(user, "name"))!.Trim();
            var email = (Str(body, "email") ?? Str(user, "email"))!.Trim().ToLowerInvariant();
            var current = Str(body, "current_password");
            var emailChanged = !string.Equals(email, Str(user, "email"), StringComparison.OrdinalIgnoreCase);
            var errors = new Dictionary<string, string[]>();
            if (name.Length == 0) errors["name"] = ["The name field is required."];
            else if (name.Length > 50) errors["name"] = ["The name may not be greater than 50 characters."];
            if (email.Length == 0) errors["email"] = ["The email field is required."];
            else if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) errors["email"] = ["The email must be a valid email address."];
            else if (emailChanged && s.UserByEmail(email) is not null) errors["email"] = ["The email has already been taken."];
            if (emailChanged && string.IsNullOrEmpty(current)) errors["current_password"] = ["Enter your current password to change the email."];
            else if (emailChanged && current != Str(user, "password")) errors["current_password"] = ["The password is incorrect."];
            if (errors.Count > 0) return Invalid(errors);

            user["name"] = name;
            if (emailChanged)
            {
                // The new address is kept at once and must be verified again.
                user["email"] = email;
                user["email_verified"] = false;
            }
            return Data(s.User(user));
        });

        api.MapPost("me/avatar", async (HttpContext c) =>
        {
            if (Auth(c, s) is not { } user) return Unauthenticated();
            var file = c.Request.HasFormContentType ? (await c.Request.ReadFormAsync()).Files["avatar"] : null;
            var types = new Dictionary<string, string> { ["image/png"] = "png", ["image/jpeg"] = "jpg", ["image/webp"] = "webp", ["image/gif"] = "gif" };
            if (file is null || file.Length == 0) return Invalid(new() { ["avatar"] = ["Choose an image to upload."] });
            if (!types.TryGetValue(file.ContentType, out var extension)) return Invalid(new() { ["avatar"] = ["The avatar must be a PNG, JPG, WEBP or GIF image."] });
            if (file.Length > 4096 * 1024) return Invalid(new() { ["avatar"] = ["The avatar may not be greater than 4096 kilobytes."] });
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            var fileName = $"{user["id"]}-{s.Avatars.Count + 1}.{extension}";
            s.Avatars[fileName] = (bytes.ToArray(), file.ContentType);
            user["avatar_url"] = $"/avatars/{fileName}";
            return Data(s.User(user));
        });

        api.MapPut("me/password", async (HttpContext c) =>
        {
            if (Auth(c, s) is not { } user) return Unauthenticated();
            var body = await ReadJson(c);
            string? current = Str(body, "current_password"), password = Str(body, "password");
            var errors = new Dictionary<string, string[]>();
            if (string.IsNullOrEmpty(current)) errors["current_password"] = ["The current password field is required."];
            else if (current != Str(user, "password")) errors["current_password"] = ["The current password is incorrect."];
            if (string.IsNullOrEmpty(password)) errors["password"] = ["The password field is required."];
            else if (password.Length < 8) errors["password"] = ["The password must be at least 8 characters."];
            else if (password != Str(body, "password_confirmation")) errors["password"] = ["The password confirmation does not match."];
            else if (password == current) errors["password"] = ["The new password must be different from the current one."];
            if (errors.Count > 0) return Invalid(errors);
            user["password"] = password;
            return Results.NoContent();
        });

        api.MapGet("news", (HttpContext c) =>
        {
            var category = c.Request.Query["category"].ToString();
            bool? featured = c.Request.Query["featured"].ToString() switch { "1" or "true" => true, "0" or "false" => false, _ => null };
            var page = Page(s.NewsList(category.Length == 0 ? null : category, featured), Int(c, "page", 1, 10_000), Int(c, "per_page", 9, 50));
            return Reply(page, etag: true);
        });

        api.MapGet("news/categories", () => Data(new JsonArray(s.List("news_categories").Select(n => n.DeepClone()).ToArray())));

        api.MapGet("news/{slug}", (string slug) =>
            s.Find("news", slug) is { } news ? Data(s.News(news, detail: true)) : Error(404, "News item not found."));

        api.MapGet("launcher/version", () =>
        {
            var version = Pick(s.Data["launcher"]!.AsObject(), "latest", "minimum", "download_url");
            if (Environment.GetEnvironmentVariable("STUB_LAUNCHER_LATEST_VERSION") is { Length: > 0 } latest) version["latest"] = latest;
            if (Environment.GetEnvironmentVariable("STUB_LAUNCHER_MIN_VERSION") is { Length: > 0 } minimum) version["minimum"] = minimum;
            return Reply(version);
        });

        api.MapGet("home", () => Reply(s.Home(), etag: true));

        api.MapGet("addons-highlights", () => Data(s.Highlights()));

        api.MapGet("addons", (HttpContext c) =>
        {
            var search = c.Request.Query["search"].ToString().Trim();
            bool Matches(JsonObject a) => search.Length == 0 ||
                new[] { Str(a, "name"), Str(a, "short_description"), Str(a, "author"), Str(s.Find("addon_categories", Str(a, "category")), "name") }
                    .Any(text => text?.Contains(search, StringComparison.OrdinalIgnoreCase) == true);
            var found = s.List("addons").Where(Matches).OrderByDescending(a => DateTimeOffset.Parse(Str(a, "published_at")!));
            return Reply(Page(s.Addons(found), Int(c, "page", 1, 10_000), Int(c, "per_page", 12, 100)));
        });

        // The token is optional here: without a valid one the answer has no acquired/user_rating.
        api.MapGet("addons/{slug}", (HttpContext c, string slug) =>
            s.Find("addons", slug) is { } addon ? Data(s.Addon(addon, detail: true, Auth(c, s))) : Error(404, "Add-on not found."));

        api.MapPost("addons/{slug}/download", (HttpContext c, string slug) =>
        {
            if (Auth(c, s) is not { } user) return Unauthenticated();
            if (s.Find("addons", slug) is not { } addon) return Error(404, "Add-on not found.");
            var free = addon["price"]!.GetValue<int>() == 0;
            if (!free && !Owns(user, slug)) return Error(403, "Buy this add-on on the website before downloading it.");
            if (!Owns(user, slug)) user["owned_addons"]!.AsArray().Add(slug);
            var count = addon["downloads_count"]!.GetValue<int>() + 1;
            addon["downloads_count"] = count;
            var file = ZipName(addon);
            return Reply(new JsonObject { ["kind"] = "file", ["url"] = $"/files/addons/{file}", ["file_name"] = file, ["downloads_count"] = count });
        });

        api.MapGet("download-nodes", () => Data(new JsonArray(s.List("download_nodes").Select(n =>
        {
            var node = Pick(n, "id", "name", "region", "country_code");
            node["base_url"] = $"/nodes/{n["id"]}/";
            return (JsonNode)Copy(node, n, "is_default");
        }).ToArray())));

        api.MapGet("game/clients", () => Data(new JsonArray(s.List("game_clients").Select(c => (JsonNode)s.Client(c)).ToArray())));

        api.MapGet("game/clients/{slug}/manifest", (HttpContext c, string slug) =>
            Auth(c, s) is null ? Unauthenticated()
            : s.Find("game_clients", slug) is { } client ? Reply(s.Manifest(client))
            : Error(404, "No release for this client."));

        // The manifest of the primary client (legacy, else default, else first).
        api.MapGet("game/manifest", (HttpContext c) =>
        {
            if (Auth(c, s) is null) return Unauthenticated();
            var clients = s.List("game_clients").ToList();
            var client = clients.FirstOrDefault(x => x["legacy"]?.GetValue<bool>() == true)
                ?? clients.FirstOrDefault(x => x["is_default"]?.GetValue<bool>() == true) ?? clients.FirstOrDefault();
            return client is null ? Error(404, "No release.") : Reply(s.Manifest(client));
        });

        api.MapGet("languages", () => Data(new JsonArray(s.List("languages").Select(l =>
        {
            var language = Pick(l, "code", "name");
            language["strings_count"] = l["strings"]!.AsObject().Count;
            return (JsonNode)Copy(language, l, "updated_at");
        }).ToArray())));

        api.MapGet("languages/{code}", (string code) =>
            s.List("languages").FirstOrDefault(l => Str(l, "code") == code) is { } language
                ? Data(Pick(language, "code", "name", "strings", "updated_at"))
                : Error(404, "Language not found."));
    }

    static void MapFiles(WebApplication app, StubStore s)
    {
        // STUB_DOWN_NODES=1 (or "1,2") makes those nodes answer 503.
        var down = (Environment.GetEnvironmentVariable("STUB_DOWN_NODES") ?? "")
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToHashSet();
        app.MapMethods("/nodes/{id}/{**path}", ["GET", "HEAD"], (string id, string? path) =>
        {
            if (!s.List("download_nodes").Any(n => n["id"]!.ToString() == id)) return Results.NotFound();
            if (down.Contains(id)) return Results.StatusCode(503);
            if (string.IsNullOrEmpty(path)) return Results.Text($"Download node {id}\n");
            return s.NodeFiles.TryGetValue(path, out var bytes)
                ? Results.Bytes(bytes, "application/octet-stream", enableRangeProcessing: true)
                : Results.NotFound();
        });

        app.MapGet("/files/addons/{file}", (string file) =>
            s.Zips.TryGetValue(file, out var zip) ? Results.File(zip, "application/zip", file) : Results.NotFound());

        var images = new Dictionary<string, byte[]>();
        app.MapGet("/images/{name}", (string name) =>
            Results.File(images.TryGetValue(name, out var png) ? png : images[name] = StubAssets.Png(name), "image/png"));

        app.MapGet("/avatars/{file}", (string file) =>
            s.Avatars.TryGetValue(file, out var avatar) ? Results.File(avatar.Bytes, avatar.ContentType) : Results.NotFound());

        // The launcher's Velopack release feed: the files `vpk pack` wrote to STUB_RELEASES_DIR.
        app.MapMethods("/releases/{file}", ["GET", "HEAD"], (string file) =>
            Environment.GetEnvironmentVariable("STUB_RELEASES_DIR") is { Length: > 0 } dir
            && Path.Combine(Path.GetFullPath(dir), file) is var path && File.Exists(path)
                ? Results.File(path, "application/octet-stream", enableRangeProcessing: true)
                : Results.NotFound());

        // Web pages (news, add-ons, support, register...): a placeholder for any other GET.
        app.MapFallback((HttpContext c) =>
            c.Request.Path.StartsWithSegments("/api") || !(HttpMethods.IsGet(c.Request.Method) || HttpMethods.IsHead(c.Request.Method))
                ? Error(404, "Not found.")
                : Results.Content($"<!doctype html><title>Stand-in page</title><p>Stand-in web page for {HtmlEncoder.Default.Encode(c.Request.Path)}</p>",
                    "text/html; charset=utf-8"));
    }

    // ---- Helpers ----

    static readonly JsonSerializerOptions Output = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static string? BearerToken(HttpContext c)
    {
        var header = c.Request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
    }

    static JsonObject? Auth(HttpContext c, StubStore s) => s.UserByToken(BearerToken(c));

    static async Task<JsonObject?> ReadJson(HttpContext c)
    {
        try { return await JsonNode.ParseAsync(c.Request.Body) as JsonObject; }
        catch (JsonException) { return null; }
    }

    static int Int(HttpContext c, string key, int fallback, int max) =>
        int.TryParse(c.Request.Query[key], out var value) && value >= 1 ? Math.Min(value, max) : fallback;

    static IResult Reply(JsonNode body, int status = 200, bool etag = false) => new JsonReply(body, status, etag);

    static IResult Data(JsonNode? body) => Reply(new JsonObject { ["data"] = body });

    static IResult Error(int status, string message, Dictionary<string, string[]>? errors = null)
    {
        var body = new JsonObject { ["message"] = message };
        if (errors is not null)
            body["errors"] = new JsonObject(errors.Select(e =>
                KeyValuePair.Create(e.Key, (JsonNode?)new JsonArray(e.Value.Select(m => (JsonNode?)m).ToArray()))));
        return Reply(body, status);
    }

    static IResult Invalid(Dictionary<string, string[]> errors, string? message = null) =>
        Error(422, message ?? errors.First().Value[0], errors);

    static IResult Unauthenticated() => Error(401, "Unauthenticated.");

    // Writes the JSON with URLs made absolute and nulls left out; with etag, answers 304 when
    // If-None-Match names the tag of this very body.
    sealed record JsonReply(JsonNode Body, int Status, bool ETag) : IResult
    {
        public Task ExecuteAsync(HttpContext c)
        {
            Clean(Body, $"{c.Request.Scheme}://{c.Request.Host}{c.Request.PathBase}");
            var text = Body.ToJsonString(Output);
            if (ETag)
            {
                var tag = $"\"{Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text)))[..16]}\"";
                c.Response.Headers.ETag = tag;
                var asked = c.Request.Headers.IfNoneMatch.SelectMany(v => v!.Split(',')).Select(t => t.Trim());
                if (asked.Any(t => t == "*" || t == tag || t == "W/" + tag))
                {
                    c.Response.StatusCode = 304;
                    return Task.CompletedTask;
                }
            }
            c.Response.StatusCode = Status;
            c.Response.ContentType = "application/json; charset=utf-8";
            return c.Response.WriteAsync(text);
        }
    }

    // Members named url or *_url (and the items of "images") that start with / get the origin.
    static void Clean(JsonNode? node, string origin, bool urls = false)
    {
        if (node is JsonObject o)
        {
            foreach (var (key, value) in o.ToList())
            {
                if (value is null) o.Remove(key);
                else if ((key == "url" || key.EndsWith("_url")) && Relative(value) is { } path) o[key] = origin + path;
                else Clean(value, origin, key == "images");
            }
        }
        else if (node is JsonArray a)
        {
            for (var i = 0; i < a.Count; i++)
            {
                if (urls && Relative(a[i]) is { } path) a[i] = origin + path;
                else Clean(a[i], origin);
            }
        }
    }

    static string? Relative(JsonNode? node) =>
        node is JsonValue value && value.TryGetValue<string>(out var text) && text.StartsWith('/') ? text : null;
}
