/*
 * Lists the three main tabs; Home comes first and so is the default value.
 */
namespace Launcher.App.ViewModels;

public enum MainTab
{
    Home,
    News,
    Addons
}
