namespace Launcher.Core.Auth;

/// <summary>
/// Lo único que persiste entre ejecuciones: el token y su caducidad.
/// </summary>
public sealed record StoredSession(string Token, DateTimeOffset? ExpiresAt)
{
    /// <summary>
    /// Sin caducidad declarada se tiene por válida hasta que el servidor diga lo contrario.
    /// </summary>
    public bool IsExpired(DateTimeOffset now) => ExpiresAt is { } expiresAt && expiresAt <= now;
}
