/*
 * Fetches an image's bytes from the image cache and decodes them into an Avalonia bitmap on a
 * thread-pool thread. An empty URL, a cache miss or an undecodable image all give null.
 */
using System.IO;
using Avalonia.Media.Imaging;
using Launcher.Core.News;

namespace Launcher.App.ViewModels;

/// <summary>Decodes a cached news image.</summary>
internal static class BitmapLoader
{
    public static async Task<Bitmap?> LoadAsync(IImageCache imageCache, string? url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return null;
        }

        var bytes = await imageCache.GetAsync(url);
        if (bytes is null)
        {
            return null;
        }

        return await Task.Run(() =>
        {
            try
            {
                using var stream = new MemoryStream(bytes);
                return new Bitmap(stream);
            }
            catch (Exception ex) when (ex is ArgumentException or InvalidOperationException or NotSupportedException or IOException)
            {
                return null;
            }
        });
    }
}
