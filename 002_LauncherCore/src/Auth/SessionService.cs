using Launcher.Core.Api;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Auth;

/// <summary>
/// Holds the signed-in token and user, and gives the token to the API client. The client is
/// resolved on each call, because the client itself needs this service as its token provider.
/// </summary>
public sealed partial class SessionService : ISessionService, IAccessTokenProvider
{
    private readonly Func<ILauncherApiClient> _apiClient;
    private readonly ITokenStore _tokenStore;
    private readonly TimeProvider _timeProvider;
    private readonly ILogger<SessionService> _logger;

    private string? _token;
    private UserDto? _user;

    /// <summary>
    /// Set while restore or logout calls the API: a 401 there is their own answer, not an expiry
    /// to announce.
    /// </summary>
    private volatile bool _handlesUnauthorized;

    public SessionService(Func<ILauncherApiClient> apiClient, ITokenStore tokenStore, TimeProvider timeProvider,
        ILogger<SessionService> logger)
    {
        _apiClient = apiClient;
        _tokenStore = tokenStore;
        _timeProvider = timeProvider;
        _logger = logger;
    }

    public event EventHandler? SessionExpired;

    public event EventHandler? UserChanged;

    /// <summary>
    /// Null after an offline restore too: the store keeps only the token, so the user comes with
    /// the next UpdateCurrentUser (a later GET me).
    /// </summary>
    public UserDto? CurrentUser => _user;

    /// <summary>
    /// True while a token is held, including an offline start.
    /// </summary>
    public bool IsAuthenticated => _token is not null;

    public bool CanRememberSession => _tokenStore.IsPersistent;

    public string? AccessToken => _token;

    public void UpdateCurrentUser(UserDto user)
    {
        _user = user;
        UserChanged?.Invoke(this, EventArgs.Empty);
    }

    public async Task<UserDto> LoginAsync(string email, string password, bool rememberMe, string? twoFactorCode = null,
        CancellationToken cancellationToken = default)
    {
        // API errors (wrong password, two-factor challenge) reach the caller as they are.
        var response = await _apiClient().LoginAsync(email, password, Environment.MachineName, twoFactorCode,
            cancellationToken).ConfigureAwait(false);

        _token = response.Token;
        _user = response.User;

        if (rememberMe && _tokenStore.IsPersistent)
        {
            try
            {
                await _tokenStore.SaveAsync(new StoredSession(response.Token, response.ExpiresAt), cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                // The sign-in stands; only the next start asks for it again.
                LogSaveFailed(_logger, ex);
            }
        }

        UserChanged?.Invoke(this, EventArgs.Empty);
        return response.User;
    }

    public async Task<RestoreResult> TryRestoreAsync(CancellationToken cancellationToken = default)
    {
        var stored = await _tokenStore.LoadAsync(cancellationToken).ConfigureAwait(false);
        if (stored is null)
        {
            return RestoreResult.NoSession;
        }

        if (stored.IsExpired(_timeProvider.GetUtcNow()))
        {
            await _tokenStore.ClearAsync(cancellationToken).ConfigureAwait(false);
            return RestoreResult.NoSession;
        }

        // GET me carries the stored token, so it checks the token and brings the user.
        _token = stored.Token;
        _handlesUnauthorized = true;
        try
        {
            var user = await _apiClient().GetMeAsync(cancellationToken).ConfigureAwait(false);
            UpdateCurrentUser(user);
            return RestoreResult.Restored;
        }
        catch (ApiException ex) when (ex.Kind == ApiErrorKind.Unauthorized)
        {
            _token = null;
            await _tokenStore.ClearAsync(cancellationToken).ConfigureAwait(false);
            return RestoreResult.NoSession;
        }
        catch (ApiException ex) when (ex.Kind is ApiErrorKind.Network or ApiErrorKind.Server)
        {
            // The token is kept for an offline start; the next call that reaches the API checks it.
            LogRestoreOffline(_logger, ex.Kind);
            return RestoreResult.Offline;
        }
        catch
        {
            _token = null;
            throw;
        }
        finally
        {
            _handlesUnauthorized = false;
        }
    }

    public async Task LogoutAsync(CancellationToken cancellationToken = default)
    {
        _handlesUnauthorized = true;
        try
        {
            await _apiClient().LogoutAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (ApiException ex)
        {
            // The server may keep the token alive; this device forgets it anyway.
            LogLogoutFailed(_logger, ex.Kind);
        }
        finally
        {
            _handlesUnauthorized = false;
            EndSession();
        }

        await _tokenStore.ClearAsync(cancellationToken).ConfigureAwait(false);
        UserChanged?.Invoke(this, EventArgs.Empty);
    }

    public void OnUnauthorized()
    {
        // Several calls can fail with the same dead token; only the first one ends the session.
        if (_handlesUnauthorized || !EndSession())
        {
            return;
        }

        _ = ClearStoreAsync();
        UserChanged?.Invoke(this, EventArgs.Empty);
        SessionExpired?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Drops token and user; false when no token was held.
    /// </summary>
    private bool EndSession()
    {
        _user = null;
        return Interlocked.Exchange(ref _token, null) is not null;
    }

    private async Task ClearStoreAsync()
    {
        try
        {
            await _tokenStore.ClearAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // Left behind, the dead token is dropped by the next start's restore (401).
            LogClearFailed(_logger, ex);
        }
    }

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo guardar la sesión; habrá que iniciarla de nuevo")]
    private static partial void LogSaveFailed(ILogger logger, Exception exception);

    [LoggerMessage(Level = LogLevel.Information, Message = "Sesión restaurada sin conexión ({Kind})")]
    private static partial void LogRestoreOffline(ILogger logger, ApiErrorKind kind);

    [LoggerMessage(Level = LogLevel.Warning, Message = "El cierre de sesión en la API falló ({Kind}); se cierra en local")]
    private static partial void LogLogoutFailed(ILogger logger, ApiErrorKind kind);

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo borrar la sesión guardada")]
    private static partial void LogClearFailed(ILogger logger, Exception exception);
}
