/*
 * Asynchronously picks an image; callers must handle a null result.
 */
namespace Launcher.App.Services;

public interface IImagePicker
{
    Task<PickedImage?> PickAsync();
}
