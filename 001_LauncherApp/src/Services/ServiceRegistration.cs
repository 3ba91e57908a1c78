/*
 * Fills the dependency-injection container with the launcher's options, services, typed HTTP
 * clients and view models, all read from configuration. Api and Web options are validated when the
 * host starts, so bad settings fail at startup and not on first use. SettingsService and
 * SessionService are each registered once as concrete singletons and then re-exposed through
 * interfaces by factory lambdas, so every interface shares one instance. The token store is chosen
 * from the running operating system, and each typed HTTP client gets its own timeout policy.
 */
using System.Net.Http;
using System.Net.Security;
using Launcher.App.ViewModels;
using Launcher.Core.Addons;
using Launcher.Core.Api;
using Launcher.Core.Auth;
using Launcher.Core.Home;
using Launcher.Core.Localization;
using Launcher.Core.News;
using Launcher.Core.Patching;
using Launcher.Core.Platform;
using Launcher.Core.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http.Resilience;
using Microsoft.Extensions.Options;

namespace Launcher.App.Services;

public static class ServiceRegistration
{
    public static IServiceCollection AddLauncher(this IServiceCollection services, IConfiguration configuration)
    {
        // The extra Validate check passes only for an https BaseUrl with AllowInsecureHttp false.
        // ValidateOnStart makes both checks run at host start.
        services.AddOptions<ApiOptions>()
            .Bind(configuration.GetSection("Api"))
            .ValidateDataAnnotations()
            .Validate(IsSecureApiConfiguration, "La API debe usar HTTPS (AllowInsecureHttp solo está permitido en builds Debug).")
            .ValidateOnStart();

        services.AddOptions<WebOptions>()
            .Bind(configuration.GetSection(WebOptions.SectionName))
            .ValidateDataAnnotations()
            .ValidateOnStart();

        // Updates and Game are bound without validation, so a missing section leaves the option
        // defaults in place.
        services.AddOptions<UpdateOptions>().Bind(configuration.GetSection(UpdateOptions.SectionName));
        services.AddOptions<GameOptions>().Bind(configuration.GetSection("Game"));

        services.AddSingleton(TimeProvider.System);
        services.AddSingleton<LauncherPaths>();
        services.AddSingleton<SettingsService>();
        // Both forwarding factories resolve the same SettingsService singleton, so settings and
        // the language provider share state.
        services.AddSingleton<ISettingsService>(provider => provider.GetRequiredService<SettingsService>());
        services.AddSingleton<ILanguageProvider>(provider => provider.GetRequiredService<SettingsService>());

        // Almacén de tokens por plataforma: DPAPI en Windows, el llavero del SO
        // (Secret Service) en Linux si está disponible y, si no, en memoria.
        if (OperatingSystem.IsWindows())
        {
            services.AddSingleton<ITokenStore, DpapiTokenStore>();
        }
        else if (OperatingSystem.IsLinux() && SecretServiceTokenStore.IsSupported)
        {
            services.AddSingleton<ITokenStore, SecretServiceTokenStore>();
        }
        else
        {
            services.AddSingleton<ITokenStore, MemoryTokenStore>();
        }

        // Typed clients from AddHttpClient are transient, so each invocation of this delegate
        // resolves a fresh ILauncherApiClient on demand.
        services.AddSingleton<Func<ILauncherApiClient>>(provider => () => provider.GetRequiredService<ILauncherApiClient>());
        services.AddSingleton<SessionService>();
        services.AddSingleton<ISessionService>(provider => provider.GetRequiredService<SessionService>());
        services.AddSingleton<IAccessTokenProvider>(provider => provider.GetRequiredService<SessionService>());

        services.AddHttpClient<ILauncherApiClient, LauncherApiClient>((provider, client) =>
            {
                var options = provider.GetRequiredService<IOptions<ApiOptions>>().Value;
                client.BaseAddress = options.BaseUrl;
                // An infinite HttpClient timeout leaves all time limits to the resilience handler
                // configured below.
                client.Timeout = Timeout.InfiniteTimeSpan;
                client.DefaultRequestHeaders.UserAgent.ParseAdd($"JalraFen/{AppInfo.Version}");
            })
            .AddStandardResilienceHandler()
            .Configure((resilience, provider) =>
            {
                // With TimeoutSeconds 10, each attempt gets 10s and the whole request gets 30s,
                // covering one try plus two retries. The breaker samples over 21s, which keeps the
                // sampling window above twice the attempt timeout, as the standard resilience
                // options require.
                var apiTimeout = TimeSpan.FromSeconds(provider.GetRequiredService<IOptions<ApiOptions>>().Value.TimeoutSeconds);
                resilience.AttemptTimeout.Timeout = apiTimeout;
                resilience.TotalRequestTimeout.Timeout = apiTimeout * 3;
                resilience.CircuitBreaker.SamplingDuration = apiTimeout * 2 + TimeSpan.FromSeconds(1);
                resilience.Retry.MaxRetryAttempts = 2;
                // Retries are limited to safe methods such as GET, so a failed POST or PUT is
                // never resent.
                resilience.Retry.DisableForUnsafeHttpMethods();
            });
        services.AddHttpClient<IImageCache, ImageCache>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(30);
            client.DefaultRequestHeaders.UserAgent.ParseAdd($"JalraFen/{AppInfo.Version}");
        });
        services.AddTransient<INewsService, NewsService>();
        services.AddSingleton<IHomeService, HomeService>();
        services.AddSingleton<ILanguagePackService, LanguagePackService>();
        services.AddSingleton<IAddonCatalogService, AddonCatalogService>();

        // Descarga de los paquetes del manifiesto.
        services.AddHttpClient<IPatchDownloader, PatchDownloader>(client =>
                {
                    // Package downloads can run arbitrarily long. Only connection setup is
                    // bounded, to 15 seconds, by the SocketsHttpHandler below.
                    client.Timeout = Timeout.InfiniteTimeSpan;
                    client.DefaultRequestHeaders.UserAgent.ParseAdd($"JalraFen/{AppInfo.Version}");
                })
            .ConfigurePrimaryHttpMessageHandler(() => new SocketsHttpHandler
            {
                ConnectTimeout = TimeSpan.FromSeconds(15)
            });

        services.AddSingleton<NodeLatencyCache>();
        services.AddHttpClient<IDownloadNodeService, DownloadNodeService>(client =>
        {
            client.Timeout = TimeSpan.FromSeconds(10);
            client.DefaultRequestHeaders.UserAgent.ParseAdd($"JalraFen/{AppInfo.Version}");
        });

        // Instalación de los addons.
        services.AddSingleton<IInstalledAddons, InstalledAddons>();
        services.AddHttpClient<IAddonInstaller, AddonInstaller>(client =>
        {
            client.Timeout = TimeSpan.FromMinutes(30);
            client.DefaultRequestHeaders.UserAgent.ParseAdd($"JalraFen/{AppInfo.Version}");
        });
        services.AddSingleton<IGameManifestService, GameManifestService>();
        services.AddSingleton<IGameClientService, GameClientService>();
        services.AddSingleton<IIntegrityChecker, IntegrityChecker>();
        services.AddSingleton<IGameProcessLauncher, GameProcessLauncher>();
        services.AddSingleton<IUrlOpener, UrlOpener>();

        services.AddSingleton<IUpdateService, UpdateService>();

        // INavigator resolves the ShellViewModel singleton, so navigator and shell are one object.
        // The factory runs at resolve time, so it can precede the ShellViewModel registration.
        services.AddSingleton<INavigator>(provider => provider.GetRequiredService<ShellViewModel>());
        services.AddSingleton<ShellViewModel>();
        services.AddTransient<WelcomeViewModel>();
        services.AddTransient<LoginViewModel>();
        services.AddTransient<MainViewModel>();
        services.AddTransient<DashboardViewModel>();
        services.AddTransient<NewsViewModel>();
        services.AddTransient<AddonsViewModel>();
        services.AddTransient<GameViewModel>();
        services.AddTransient<SettingsViewModel>();
        services.AddTransient<ProfileSummaryViewModel>();
        services.AddTransient<ProfileViewModel>();
        services.AddSingleton<IImagePicker, ImagePicker>();
        services.AddSingleton<IFolderPicker, FolderPicker>();

        return services;
    }

    /// <summary>
    /// Both conditions must hold. An http BaseUrl fails, and so does an https one with
    /// AllowInsecureHttp set to true.
    /// </summary>
    private static bool IsSecureApiConfiguration(ApiOptions options)
        => options.BaseUrl.Scheme == Uri.UriSchemeHttps && !options.AllowInsecureHttp;
}
