namespace Launcher.App.Services;

/// <summary>
/// An image the user picked; its bytes are read only when <see cref="ReadAsync"/> is called.
/// </summary>
public sealed record PickedImage(string FileName, string ContentType, long Size, Func<Task<byte[]>> ReadAsync);
