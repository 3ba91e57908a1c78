using System.Diagnostics;
using Launcher.Core.Models;
using Launcher.Core.Services;
using Microsoft.Extensions.Configuration;
using NorneTia.Services.Api;

namespace NorneTia.Services.Launcher;

/// <summary>
/// Orchestrates NorneTia-specific runtime launches: AutoPatcher (Play flow) and the auth client
/// (login flow). Reuses <see cref="ProcessLauncher"/> for actual process management.
/// </summary>
public sealed class GameLauncherService
{
    private readonly ProcessLauncher _process;
    private readonly IConfiguration _config;

    public GameLauncherService(ProcessLauncher process, IConfiguration config)
    {
        _process = process;
        _config = config;
    }

    /// <summary>Build substitution map from core + creds. Callers can extend with extras.</summary>
    public static IReadOnlyDictionary<string, string> BuildPathMap(string server_id, string auth_url, string token, string login = "", string password = "")
        => new Dictionary<string, string>
        {
            ["server_id"] = server_id,
            ["auth_url"] = auth_url,
            ["token"] = token,
            ["login"] = login,
            ["password"] = password
        };

    /// <summary>Play flow — launches the AutoPatcher with resolved args.</summary>
    public int LaunchPlay(RuntimeConfig core, string client_path)
    {
        const string LogTag = "LaunchPlay";
        // The token is trimmed, so a whitespace-only token counts as unset and %token% is not
        // replaced.
        var token = (core.LauncherToken ?? "").Trim();

        Trace.WriteLine($"[{LogTag}] core.ClientPath='{core.ClientPath ?? "(null)"}'");
        Trace.WriteLine($"[{LogTag}] core.ClientExe='{core.ClientExe ?? "(null)"}'");
        Trace.WriteLine($"[{LogTag}] core.AuthArgsTpl='{core.AuthArgsTpl ?? "(null)"}'");
        Trace.WriteLine($"[{LogTag}] selected server_id='{client_path}'");
        Trace.WriteLine($"[{LogTag}] token.length={token.Length} tokenSet={!string.IsNullOrEmpty(token)}");

        // client_path fills the server_id slot and auth_url is always empty. This means
        // %auth_url%, %login% and %password% are never expanded in the Play flow.
        var args = ResolveArgs(core.AuthArgsTpl, BuildPathMap(client_path, "", token));
        Trace.WriteLine($"[{LogTag}] resolved args.length={args.Length}");

        // Missing config keys become empty strings, so the process launcher never receives null
        // paths.
        var path = _config["Path"] ?? "";
        var auth_path = _config["Auth_path"] ?? "";
        Trace.WriteLine($"[{LogTag}] config: Path='{path}' Auth_path='{auth_path}'");

        return _process.RunPlayFlow(path, auth_path, core.ClientExe ?? "", args);
    }

    /// <summary>Login flow — launches the auth client standalone.</summary>
    public int LaunchLogin(string auth_exe, string auth_args_tpl, string server_id, string token, string login = "", string password = "")
    {
        const string LogTag = "LaunchLogin";
        Trace.WriteLine($"[{LogTag}] auth_exe='{auth_exe}'");
        Trace.WriteLine($"[{LogTag}] auth_args_tpl='{auth_args_tpl}'");
        Trace.WriteLine($"[{LogTag}] server_id={server_id} token.length={(token ?? "").Length} login_set={!string.IsNullOrEmpty(login)}");

        // Null login or password becomes empty, so their placeholders are left as-is rather than
        // replaced with nothing.
        var args = ResolveArgs(auth_args_tpl, BuildPathMap(server_id, "", token, login ?? "", password ?? ""));
        Trace.WriteLine($"[{LogTag}] resolved args.length={args.Length}");

        return _process.RunLoginFlow(auth_exe, args);
    }

    /// <summary>Expand %KEY% tokens in <paramref name="tpl"/> using <paramref name="map"/>.
    /// Only tokens whose value is non-empty are substituted; the rest are left as-is so callers
    /// can catch missing values (e.g. an Auth URL not yet wired up on the backend).</summary>
    public static string ResolveArgs(string? tpl, IReadOnlyDictionary<string, string> map)
    {
        // A null or empty template gives an empty argument string rather than null.
        if (string.IsNullOrEmpty(tpl)) return "";
        var sb = new System.Text.StringBuilder(tpl);
        // Keys with empty values are skipped, so their placeholders stay literal. For example, "-s
        // %server_id% -t %token%" with server_id "2" and token "" gives "-s 2 -t %token%".
        foreach (var (key, value) in map)
            if (!string.IsNullOrEmpty(value))
                sb.Replace($"%{key}%", value);
        return sb.ToString();
    }
}
