namespace Launcher.Core.Platform;

/// Validación de URLs web: solo https (o http si se permite), con host y sin
/// credenciales embebidas.
public static class SafeUrl
{
    public static bool TryParseWebUrl(string value, bool allowInsecureHttp, out Uri uri)
    {
        uri = null;
        if (string.IsNullOrWhiteSpace(value) || !Uri.TryCreate(value, UriKind.Absolute, out var parsed))
        {
            return false;
        }

        // http is allowed only when asked for; a URL without a host, or with "user:pass@", is
        // refused.
        if (!(parsed.Scheme == Uri.UriSchemeHttps || (allowInsecureHttp && parsed.Scheme == Uri.UriSchemeHttp))
            || string.IsNullOrEmpty(parsed.Host) || !string.IsNullOrEmpty(parsed.UserInfo))
        {
            return false;
        }

        uri = parsed;
        return true;
    }

    /// Como <see cref="TryParseWebUrl"/>, pero solo acepta los hosts permitidos.
    public static bool TryParseTrustedWebUrl(
        string value,
        IReadOnlyCollection<string> allowedHosts,
        bool allowInsecureHttp,
        out Uri uri)
    {
        if (!TryParseWebUrl(value, allowInsecureHttp, out uri))
        {
            return false;
        }

        // Uri.Host has no port, so an allowed host matches on any port.
        var host = uri.Host;
        // Exact match only: a subdomain of an allowed host is not accepted.
        return allowedHosts.Any(allowed => string.Equals(allowed, host, StringComparison.OrdinalIgnoreCase));
    }
}
