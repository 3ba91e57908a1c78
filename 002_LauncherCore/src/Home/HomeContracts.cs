/*
 * Home screen contract: section kinds, and a service fetching the whole home result.
 */
namespace Launcher.Core.Home;

public enum HomeSectionKind
{
    Hero,
    Shortcuts,
    Announcements,
    Events,
    News,
    Updates,
    Addons,
    Custom,
}

public interface IHomeService
{
    Task<HomeResult> GetAsync(CancellationToken cancellationToken = default);
}
