/*
 * Defines the lowercase string keys of the launcher sections as compile-time constants, one per
 * section.
 */
namespace Launcher.App.ViewModels;

public static class LauncherSections
{
    public const string Home = "home";
    public const string News = "news";
    public const string Addons = "addons";
    public const string Settings = "settings";
    public const string Profile = "profile";
    public const string Support = "support";
    public const string Play = "play";
}
