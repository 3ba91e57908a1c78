using Avalonia;
using Velopack;

namespace Launcher.App;

public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        // Velopack runs first: when the program is started by its installer or updater it does
        // its work here and may exit before any window opens.
        VelopackApp.Build().Run();
        BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .LogToTrace();
}
