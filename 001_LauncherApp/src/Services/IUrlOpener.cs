/*
 * Opens URLs in trusted or external mode, and folders by path, asynchronously.
 */
namespace Launcher.App.Services;

public interface IUrlOpener
{
    Task OpenTrustedAsync(string url);
    Task OpenExternalAsync(string url);
    Task OpenFolderAsync(string path);
}
