/*
 * Checks how the API client turns HTTP outcomes into ApiException values and conditional
 * responses. Each test uses a FakeHandler that returns a scripted response and records each
 * request it sees. Status codes map to error kinds, a 422 body yields per-field messages, and 429
 * carries Retry-After. A 304 hands back the caller's ETag, and a thrown HttpRequestException
 * becomes a network error. No server runs; each test builds its own client through TestApi.Client.
 */
using System.Net;
using Launcher.Core.Api;

namespace Launcher.Tests;

public class ApiClientTests
{
    [Theory]
    [InlineData(HttpStatusCode.Unauthorized, ApiErrorKind.Unauthorized)]
    [InlineData(HttpStatusCode.Forbidden, ApiErrorKind.Forbidden)]
    [InlineData(HttpStatusCode.NotFound, ApiErrorKind.NotFound)]
    [InlineData(HttpStatusCode.BadGateway, ApiErrorKind.Server)]
    public async Task Status_maps_to_error_kind(HttpStatusCode status, ApiErrorKind kind)
    {
        // The kind and the raw status are both kept; for example, BadGateway (502) becomes Server
        // with StatusCode still 502.
        var api = TestApi.Client(new FakeHandler(_ => new HttpResponseMessage(status)));

        var error = await Assert.ThrowsAsync<ApiException>(() => api.GetLauncherVersionAsync());

        Assert.Equal(kind, error.Kind);
        Assert.Equal(status, error.StatusCode);
    }

    [Fact]
    public async Task Validation_error_carries_field_messages()
    {
        var api = TestApi.Client(new FakeHandler(_ => FakeHandler.Json(
            """{"message":"Invalid data","errors":{"email":["Email taken"],"code":["Enter the code"]}}""",
            HttpStatusCode.UnprocessableEntity)));

        var error = await Assert.ThrowsAsync<ApiException>(() => api.LoginAsync("a@b.c", "pw", "pc"));

        Assert.Equal(ApiErrorKind.Validation, error.Kind);
        Assert.Equal("Email taken", error.FieldMessage("email"));
        // FirstMessage is the first message of the first field in the body, "email", not of the
        // "code" field.
        Assert.Equal("Email taken", error.FirstMessage);
        // The expected value for this body, whose errors include a code field, is true.
        Assert.True(error.IsTwoFactorError);
        // A field that is absent from errors gives null rather than an exception.
        Assert.Null(error.FieldMessage("password"));
    }

    [Fact]
    public async Task Too_many_requests_carries_retry_after()
    {
        var api = TestApi.Client(new FakeHandler(_ =>
        {
            var response = new HttpResponseMessage(HttpStatusCode.TooManyRequests);
            // Retry-After is sent as a 42-second delta and has to come back as the same TimeSpan.
            response.Headers.RetryAfter = new System.Net.Http.Headers.RetryConditionHeaderValue(TimeSpan.FromSeconds(42));
            return response;
        }));

        var error = await Assert.ThrowsAsync<ApiException>(() => api.GetNewsCategoriesAsync());

        Assert.Equal(ApiErrorKind.TooManyRequests, error.Kind);
        Assert.Equal(TimeSpan.FromSeconds(42), error.RetryAfter);
    }

    [Fact]
    public async Task Not_modified_answers_with_the_callers_etag()
    {
        var handler = new FakeHandler(_ => new HttpResponseMessage(HttpStatusCode.NotModified));
        var api = TestApi.Client(handler);

        // The second argument is the ETag the caller already holds. A 304 has no body, so the
        // response reports NotModified with a null Value and echoes that ETag, which was sent as
        // If-None-Match.
        var response = await api.GetNewsAsync(new NewsQuery(), "\"v1\"");

        Assert.True(response.NotModified);
        Assert.Null(response.Value);
        Assert.Equal("\"v1\"", response.ETag);
        Assert.Equal("\"v1\"", handler.Requests[0].Headers.IfNoneMatch.Single().ToString());
    }

    [Fact]
    public async Task Unauthorized_tells_the_token_provider_only_when_a_token_was_sent()
    {
        var tokens = new TokenHolder("secret");
        var api = TestApi.Client(new FakeHandler(_ => new HttpResponseMessage(HttpStatusCode.Unauthorized)), tokens);

        await Assert.ThrowsAsync<ApiException>(() => api.GetMeAsync());
        await Assert.ThrowsAsync<ApiException>(() => api.GetLauncherVersionAsync());

        // Both calls get a 401, but only the token-bearing GetMeAsync request may notify the
        // holder, so the count is 1, not 2.
        Assert.Equal(1, tokens.UnauthorizedCalls);
    }

    [Fact]
    public async Task Unreachable_server_is_a_network_error()
    {
        // The handler throws instead of answering, as a refused connection would.
        var api = TestApi.Client(new FakeHandler(_ => throw new HttpRequestException("refused")));

        var error = await Assert.ThrowsAsync<ApiException>(() => api.GetHomeAsync());

        Assert.Equal(ApiErrorKind.Network, error.Kind);
    }
}
