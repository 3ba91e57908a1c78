/*
 * Tests SessionService with the real LauncherApiClient over a fake handler, a fixed clock and an
 * in-memory token store. The tests cover restoring a remembered sign-in on a new instance and
 * clearing an expired or rejected stored token. They also cover restoring offline when the API is
 * unreachable, ending the session on a 401, logging out despite a server error, and passing a
 * two-factor challenge to the caller.
 */
using System.Net;
using Launcher.Core.Api;
using Launcher.Core.Auth;
using Microsoft.Extensions.Logging.Abstractions;

namespace Launcher.Tests;

public class SessionServiceTests
{
    /// <summary>
    /// The clock every session reads; stored expiries are compared with this instant.
    /// </summary>
    private static readonly DateTimeOffset Now = new(2026, 1, 1, 12, 0, 0, TimeSpan.Zero);

    private const string User = """
        {"id":7,"name":"Ana","nickname":"ana","email":"ana@example.com","avatar_url":null,"locale":"es","email_verified":true,"has_game_account":true}
        """;

    /// <summary>
    /// The double-brace raw string splices the User JSON into the login response.
    /// </summary>
    private const string Login = $$"""
        {"token":"t1","token_type":"Bearer","expires_at":"2030-01-01T00:00:00+00:00","user":{{User}}}
        """;

    [Fact]
    public async Task Remembered_sign_in_is_restored_by_the_next_start()
    {
        var store = new PersistentTokenStore();
        // Sharing one store between two instances stands in for a later start of the launcher.
        var (first, _, _) = NewSession(store, Server);
        var userChanges = 0;
        first.UserChanged += (_, _) => userChanges++;

        await first.LoginAsync("ana@example.com", "pw", rememberMe: true);
        var (next, _, handler) = NewSession(store, Server);
        var result = await next.TryRestoreAsync();

        Assert.Equal(1, userChanges);
        // Remember-me keeps the token together with the expiry parsed from expires_at.
        Assert.Equal(new StoredSession("t1", new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero)), store.Session);
        Assert.Equal(RestoreResult.Restored, result);
        Assert.Equal(7, next.CurrentUser?.Id);
        // Restoring makes exactly one request, carrying the stored token as a Bearer header.
        Assert.Equal("Bearer t1", handler.Requests.Single().Headers.Authorization?.ToString());
    }

    [Fact]
    public async Task Expired_or_rejected_stored_session_gives_no_session_and_is_cleared()
    {
        // This token has already expired against the fixed clock, so restore clears it without
        // asking the server.
        var expired = new PersistentTokenStore { Session = new StoredSession("old", Now.AddMinutes(-1)) };
        var (session, _, handler) = NewSession(expired, Server);

        Assert.Equal(RestoreResult.NoSession, await session.TryRestoreAsync());
        Assert.Empty(handler.Requests);
        Assert.Null(expired.Session);

        // With no expiry, restore has to ask the server, which answers 401.
        var rejected = new PersistentTokenStore { Session = new StoredSession("revoked", null) };
        (session, _, _) = NewSession(rejected, _ => new HttpResponseMessage(HttpStatusCode.Unauthorized));
        var expiredEvents = 0;
        session.SessionExpired += (_, _) => expiredEvents++;

        Assert.Equal(RestoreResult.NoSession, await session.TryRestoreAsync());
        Assert.Null(rejected.Session);
        Assert.False(session.IsAuthenticated);
        // A refused restore clears the session without raising SessionExpired.
        Assert.Equal(0, expiredEvents);
    }

    [Fact]
    public async Task Unreachable_api_restores_offline_with_the_token_and_no_user()
    {
        var store = new PersistentTokenStore { Session = new StoredSession("t1", null) };
        var (session, _, _) = NewSession(store, _ => throw new HttpRequestException("down"));

        Assert.Equal(RestoreResult.Offline, await session.TryRestoreAsync());
        Assert.Equal("t1", session.AccessToken);
        Assert.True(session.IsAuthenticated);
        Assert.Null(session.CurrentUser);
        // Unlike a rejected token, this one stays in the store.
        Assert.NotNull(store.Session);
    }

    [Fact]
    public async Task Unauthorized_call_with_the_token_ends_the_session()
    {
        var signedIn = false;
        // Login runs against the normal server. Once the flag is set, every request gets 401.
        var (session, api, _) = NewSession(new PersistentTokenStore(), request => signedIn
            ? new HttpResponseMessage(HttpStatusCode.Unauthorized)
            : Server(request));
        await session.LoginAsync("ana@example.com", "pw", rememberMe: false);
        signedIn = true;
        var expiredEvents = 0;
        session.SessionExpired += (_, _) => expiredEvents++;

        // A 401 on a request made with the token raises SessionExpired once and drops both token
        // and user.
        await Assert.ThrowsAsync<ApiException>(() => api.GetMeAsync());

        Assert.Equal(1, expiredEvents);
        Assert.Null(session.AccessToken);
        Assert.Null(session.CurrentUser);
    }

    [Fact]
    public async Task Logout_clears_token_user_and_store_even_when_the_api_fails()
    {
        var store = new PersistentTokenStore();
        // The logout call fails with 500, yet the local session must still end.
        var (session, _, _) = NewSession(store, request => request.RequestUri!.AbsolutePath.EndsWith("logout")
            ? new HttpResponseMessage(HttpStatusCode.InternalServerError)
            : Server(request));
        await session.LoginAsync("ana@example.com", "pw", rememberMe: true);

        await session.LogoutAsync();

        Assert.Null(store.Session);
        Assert.False(session.IsAuthenticated);
        Assert.Null(session.CurrentUser);
    }

    [Fact]
    public async Task Two_factor_challenge_reaches_the_caller_as_an_api_exception()
    {
        // The challenge arrives as a 422 whose errors carry a code field.
        var (session, _, _) = NewSession(new PersistentTokenStore(), _ => FakeHandler.Json(
            """{"message":"Two-factor code required","errors":{"code":["Enter the code from your app"]}}""",
            HttpStatusCode.UnprocessableEntity));

        var error = await Assert.ThrowsAsync<ApiException>(
            () => session.LoginAsync("ana@example.com", "pw", rememberMe: true));

        Assert.True(error.IsTwoFactorError);
        Assert.Equal("Enter the code from your app", error.FieldMessage("code"));
        Assert.False(session.IsAuthenticated);
    }

    /// <summary>
    /// A session service and the real client that takes its token from it.
    /// </summary>
    private static (SessionService Session, LauncherApiClient Api, FakeHandler Handler) NewSession(
        ITokenStore store, Func<HttpRequestMessage, HttpResponseMessage> answer)
    {
        // The session needs the client, and the client takes its token from the session. So the
        // session gets a factory that reads api only after it is assigned.
        LauncherApiClient? api = null;
        var session = new SessionService(() => api!, store, new FixedTime(Now), NullLogger<SessionService>.Instance);
        var handler = new FakeHandler(answer);
        api = TestApi.Client(handler, session);
        return (session, api, handler);
    }

    /// <summary>
    /// Login and me return the canned JSON; any other path answers 204 No Content.
    /// </summary>
    private static HttpResponseMessage Server(HttpRequestMessage request) =>
        request.RequestUri!.AbsolutePath switch
        {
            "/api/auth/login" => FakeHandler.Json(Login),
            "/api/me" => FakeHandler.Json($$"""{"data":{{User}}}"""),
            _ => new HttpResponseMessage(HttpStatusCode.NoContent),
        };

    /// <summary>
    /// Pins GetUtcNow so expiry checks do not depend on the real time.
    /// </summary>
    private sealed class FixedTime(DateTimeOffset now) : TimeProvider
    {
        public override DateTimeOffset GetUtcNow() => now;
    }
}
