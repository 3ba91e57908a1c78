/*
 * Describes one moment of a patch download and derives the done fraction and time left from its
 * byte counts and speed.
 */
namespace Launcher.Core.Patching;

public sealed record DownloadSource(long Id, string Name, Uri BaseUrl);

public sealed record DownloadProgress(
    long BytesDownloaded,
    long TotalBytes,
    int FilesCompleted,
    int TotalFiles,
    double BytesPerSecond,
    DownloadSource? Source = null,
    string? CurrentFile = null,
    bool WaitingForConnection = false)
{
    /// <summary>
    /// 50 of 200 bytes gives 0.25; a zero total gives 0 rather than dividing by zero.
    /// </summary>
    public double Fraction => TotalBytes > 0 ? Math.Clamp((double)BytesDownloaded / TotalBytes, 0, 1) : 0;

    public TimeSpan? Remaining => BytesPerSecond > 0
        ? TimeSpan.FromSeconds((TotalBytes - BytesDownloaded) / BytesPerSecond)
        : null;
}
