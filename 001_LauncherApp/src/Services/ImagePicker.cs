/*
 * Shows a single-file open dialog on the desktop main window, filtered to the image extensions in
 * ContentTypes. It returns the chosen file's name, a content type looked up from its extension,
 * its reported size, and a delegate that reads the bytes only when invoked. It returns null when
 * the app has no classic desktop main window or the user picks nothing.
 */
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;

namespace Launcher.App.Services;

public sealed class ImagePicker : IImagePicker
{
    public static readonly IReadOnlyDictionary<string, string> ContentTypes =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".png"] = "image/png",
            [".jpg"] = "image/jpeg",
            [".jpeg"] = "image/jpeg",
            [".webp"] = "image/webp",
            [".gif"] = "image/gif"
        };

    /// <summary>
    /// Each extension appears in both cases, so ".png" yields "*.png" and "*.PNG". Distinct
    /// collapses the "image/jpeg" shared by .jpg and .jpeg into one MIME entry.
    /// </summary>
    private static readonly FilePickerFileType Images = new("Images")
    {
        Patterns = ContentTypes.Keys
            .SelectMany(extension => new[] { $"*{extension}", $"*{extension.ToUpperInvariant()}" })
            .ToList(),
        MimeTypes = ContentTypes.Values.Distinct().ToList()
    };

    public async Task<PickedImage?> PickAsync()
    {
        var window = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (window is null) return null;

        var files = await window.StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            AllowMultiple = false,
            FileTypeFilter = [Images]
        });

        if (files.FirstOrDefault() is not { } file) return null;

        var properties = await file.GetBasicPropertiesAsync();
        // The dictionary's ordinal ignore-case comparer maps "photo.JPG" to image/jpeg. An
        // extension missing from the table falls back to application/octet-stream.
        var contentType = ContentTypes.GetValueOrDefault(
            Path.GetExtension(file.Name),
            "application/octet-stream");

        return new PickedImage(
            file.Name,
            contentType,
            (long)(properties.Size ?? 0),
            async () =>
            {
                await using var stream = await file.OpenReadAsync();
                using var buffer = new MemoryStream();
                await stream.CopyToAsync(buffer);
                return buffer.ToArray();
            });
    }
}
