using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Launcher.App.Services;
using Launcher.App.ViewModels;
using Launcher.App.Views;
using Launcher.Core.Platform;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace Launcher.App;

public sealed partial class App : Application
{
    private IHost? _host;

    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            _host = BuildHost();
            // Starting the host runs the options' start-up validation: a non-HTTPS API stops here.
            _host.Start();

            var shell = _host.Services.GetRequiredService<ShellViewModel>();
            desktop.MainWindow = new MainWindow { DataContext = shell };
            desktop.ShutdownRequested += (_, _) => _host.StopAsync().GetAwaiter().GetResult();
            // The host takes SIGTERM and Ctrl+C; the window closes with it.
            _host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping
                .Register(() => Dispatcher.UIThread.Post(() => desktop.Shutdown()));
            _ = shell.StartAsync();
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Settings come from <c>appsettings.json</c> beside the program; the log goes to the
    /// launcher's logs folder, one file a day.
    /// </summary>
    public static IHost BuildHost()
    {
        var builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings
        {
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Services.AddLauncher(builder.Configuration);
        builder.Services.AddSerilog(logger => logger
            .MinimumLevel.Information()
            .WriteTo.File(Path.Combine(new LauncherPaths().LogsDirectory, "launcher-.log"),
                rollingInterval: RollingInterval.Day, retainedFileCountLimit: 7));
        return builder.Build();
    }
}
