using System.Reflection;

namespace Launcher.App.Services;

public static class AppInfo
{
    /// <summary>
    /// The program's version (the project's <c>Version</c>), without any build suffix.
    /// </summary>
    public static string Version { get; } =
        (typeof(AppInfo).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? "0.0.0").Split('+')[0];
}
