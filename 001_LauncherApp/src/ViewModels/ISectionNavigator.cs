/*
 * Opens named sections, news items, addons by slug, and links that may be null.
 */
namespace Launcher.App.ViewModels;

public interface ISectionNavigator
{
    void Open(string section);
    Task OpenNewsAsync(NewsItemViewModel item);
    Task OpenAddonAsync(string slug);
    Task OpenLinkAsync(string? url);
}
