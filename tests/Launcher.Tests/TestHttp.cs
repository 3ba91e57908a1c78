using System.Net;
using System.Text;
using Launcher.Core.Api;
using Microsoft.Extensions.Logging.Abstractions;

namespace Launcher.Tests;

/// <summary>
/// Answers requests from a function, so the API client runs its real code without a server.
/// </summary>
internal sealed class FakeHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) : HttpMessageHandler
{
    public List<HttpRequestMessage> Requests { get; } = [];

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Requests.Add(request);
        return Task.FromResult(answer(request));
    }

    public static HttpResponseMessage Json(string json, HttpStatusCode status = HttpStatusCode.OK) =>
        new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
}

internal sealed class FixedLanguage(string language = "en") : ILanguageProvider
{
    public string Language => language;
}

internal sealed class TokenHolder(string? token = null) : IAccessTokenProvider
{
    public string? AccessToken { get; set; } = token;

    public int UnauthorizedCalls { get; private set; }

    public void OnUnauthorized() => UnauthorizedCalls++;
}

internal static class TestApi
{
    public static LauncherApiClient Client(HttpMessageHandler handler, IAccessTokenProvider? tokens = null) =>
        new(new HttpClient(handler) { BaseAddress = new Uri("http://127.0.0.1/api/") },
            tokens ?? new TokenHolder(), new FixedLanguage(), NullLogger<LauncherApiClient>.Instance);

    /// <summary>
    /// Waits up to five seconds for work the view models start without awaiting.
    /// </summary>
    public static async Task WaitFor(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(50);
        Assert.True(condition());
    }

    /// <summary>
    /// A fresh folder under the system's temp folder, for caches and installs.
    /// </summary>
    public static string TempDirectory()
    {
        var directory = Path.Combine(Path.GetTempPath(), "launcher-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(directory);
        return directory;
    }
}
