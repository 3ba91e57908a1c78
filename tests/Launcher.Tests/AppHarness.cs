using System.Security.Cryptography.X509Certificates;
using Avalonia;
using Avalonia.Headless;
using Launcher.App.Services;
using Launcher.Core.Auth;
using Launcher.Core.Platform;
using LauncherStub;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

[assembly: Avalonia.Headless.AvaloniaTestApplication(typeof(Launcher.Tests.HeadlessApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests;

/// <summary>
/// The program's own App on Avalonia's headless platform, so view models run on a UI thread.
/// </summary>
public static class HeadlessApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<Launcher.App.App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}

/// <summary>
/// The stand-in API of stubs/, started once over HTTPS on a free port of 127.0.0.1, with its
/// certificate trusted by this user so the launcher's own HTTPS checks pass.
/// </summary>
public sealed class StubServerFixture : IAsyncLifetime
{
    private WebApplication? _server;

    public Uri Root { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        Environment.SetEnvironmentVariable("STUB_CERT_DIR", Path.Combine(Path.GetTempPath(), "launcher-tests-cert"));
        using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
        {
            store.Open(OpenFlags.ReadWrite);
            store.Add(X509CertificateLoader.LoadCertificate(StubAssets.Certificate().RawData));
        }

        _server = StubServer.Build(["--urls", "https://127.0.0.1:0"]);
        await _server.StartAsync();
        Root = new Uri(_server.Urls.First() + "/");
    }

    public async Task DisposeAsync()
    {
        if (_server is not null) await _server.DisposeAsync();
    }

    /// <summary>
    /// The launcher's services as the program registers them, against this server, with data
    /// under a fresh folder and, when given, another token store or other registrations.
    /// </summary>
    public ServiceProvider Launcher(string? dataDirectory = null, ITokenStore? tokens = null, Uri? apiRoot = null,
        Action<IServiceCollection>? configure = null)
    {
        dataDirectory ??= TestApi.TempDirectory();
        var root = apiRoot ?? Root;
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Api:BaseUrl"] = new Uri(root, "api/").AbsoluteUri,
            ["Api:TimeoutSeconds"] = "5",
            ["Web:BaseUrl"] = root.AbsoluteUri,
            ["Game:DefaultInstallDir"] = Path.Combine(dataDirectory, "Game"),
        }).Build();
        var services = new ServiceCollection().AddLogging().AddLauncher(configuration);
        services.AddSingleton(new LauncherPaths(dataDirectory));
        if (tokens is not null) services.AddSingleton(tokens);
        configure?.Invoke(services);
        return services.BuildServiceProvider();
    }
}

[CollectionDefinition(Name)]
public sealed class StubCollection : ICollectionFixture<StubServerFixture>
{
    public const string Name = "stub";
}

/// <summary>A store that keeps the session like a keyring does, for the remember-me paths.</summary>
internal sealed class PersistentTokenStore : ITokenStore
{
    public StoredSession? Session { get; set; }

    public bool IsPersistent => true;

    public Task<StoredSession?> LoadAsync(CancellationToken cancellationToken = default) => Task.FromResult(Session);

    public Task SaveAsync(StoredSession session, CancellationToken cancellationToken = default)
    {
        Session = session;
        return Task.CompletedTask;
    }

    public Task ClearAsync(CancellationToken cancellationToken = default)
    {
        Session = null;
        return Task.CompletedTask;
    }
}
