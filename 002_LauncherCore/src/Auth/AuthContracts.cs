/*
 * Contracts for signing in and keeping a session. ISessionService exposes the current user and
 * raises events when it changes or expires. ITokenStore loads, saves and clears a stored session,
 * and RestoreResult reports how a restore ended.
 */
using Launcher.Core.Api;

namespace Launcher.Core.Auth;

public interface ISessionService
{
    UserDto? CurrentUser { get; }

    bool IsAuthenticated { get; }

    /// <summary>
    /// Pairs with the rememberMe flag of LoginAsync.
    /// </summary>
    bool CanRememberSession { get; }

    event EventHandler? SessionExpired;

    event EventHandler? UserChanged;

    void UpdateCurrentUser(UserDto user);

    Task<RestoreResult> TryRestoreAsync(CancellationToken cancellationToken = default);

    Task<UserDto> LoginAsync(string email, string password, bool rememberMe, string? twoFactorCode = null,
        CancellationToken cancellationToken = default);

    Task LogoutAsync(CancellationToken cancellationToken = default);
}

public interface ITokenStore
{
    bool IsPersistent { get; }

    Task<StoredSession?> LoadAsync(CancellationToken cancellationToken = default);

    Task SaveAsync(StoredSession session, CancellationToken cancellationToken = default);

    Task ClearAsync(CancellationToken cancellationToken = default);
}

public enum RestoreResult
{
    Restored,
    NoSession,
    Offline,
}
