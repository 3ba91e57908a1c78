using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;

namespace Launcher.App.Services;

/// <summary>
/// Lets the user pick one folder, starting where the current one is; a cancelled dialog answers
/// the start folder unchanged.
/// </summary>
public sealed class FolderPicker : IFolderPicker
{
    public async Task<string> PickAsync(string startDirectory)
    {
        var window = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (window is null) return startDirectory;

        var folders = await window.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            AllowMultiple = false,
            SuggestedStartLocation = await window.StorageProvider.TryGetFolderFromPathAsync(startDirectory)
        });

        return folders.FirstOrDefault()?.TryGetLocalPath() ?? startDirectory;
    }
}
