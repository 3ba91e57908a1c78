/*
 * Asynchronously picks a folder, starting from the given directory, and returns its path.
 */
namespace Launcher.App.Services;

public interface IFolderPicker
{
    Task<string> PickAsync(string startDirectory);
}
