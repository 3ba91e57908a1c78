/*
 * Contracts for installing and patching the game: choosing a client and its install folder,
 * fetching its manifest, and ordering download nodes. They also cover verifying files against the
 * manifest, downloading the listed files and starting the game process. Failures are classified by
 * PatchErrorKind, and per-file problems by FileIssueKind.
 */
using Launcher.Core.Api;

namespace Launcher.Core.Patching;

public enum FileIssueKind
{
    Missing,
    Mismatch,
}

public interface IDownloadNodeService
{
    Task<IReadOnlyList<DownloadNodeDto>> GetNodesAsync(CancellationToken cancellationToken = default);

    Task<TimeSpan?> MeasureLatencyAsync(DownloadNodeDto node, CancellationToken cancellationToken = default);

    /// <summary>
    /// Works on an already fetched node list plus an optional preferred node id. It has no
    /// cancellation token and returns synchronously.
    /// </summary>
    IReadOnlyList<DownloadNodeDto> OrderForDownload(IReadOnlyList<DownloadNodeDto> nodes, long? preferredId);
}

public interface IGameClientService
{
    Task<IReadOnlyList<GameClientDto>> GetClientsAsync(CancellationToken cancellationToken = default);

    GameClientDto? Selected { get; }

    void Choose(GameClientDto client);

    string InstallDirectoryFor(GameClientDto client);

    string DefaultInstallDirectoryFor(GameClientDto client);

    string? SelectedInstallDirectory { get; }

    void SaveInstallDirectory(GameClientDto client, string directory);

    void KeepInstallDirectory(GameClientDto client, string directory);

    /// <summary>
    /// Looks up the client using a directory, skipping the one passed as except, which may be null.
    /// </summary>
    GameClientDto? ClientUsing(string directory, GameClientDto? except);
}

public interface IGameManifestService
{
    Task<ManifestResult?> GetAsync(GameClientDto client, CancellationToken cancellationToken = default);
}

public interface IGameProcessLauncher
{
    Task LaunchAsync(string installDirectory, string executable);
}

public interface IIntegrityChecker
{
    Task<VerifyResult> VerifyAsync(string installDirectory, GameManifestDto manifest,
        IProgress<VerifyProgress>? progress = null, CancellationToken cancellationToken = default);
}

public interface IPatchDownloader
{
    /// <summary>
    /// Receives the sources, a files path and the manifest entries to fetch. Progress and
    /// cancellation are optional.
    /// </summary>
    Task DownloadAsync(string installDirectory, IReadOnlyList<DownloadSource> sources, string filesPath,
        IReadOnlyList<ManifestFileDto> files, IProgress<DownloadProgress>? progress = null,
        CancellationToken cancellationToken = default);
}

public enum PatchErrorKind
{
    InvalidManifest,
    Network,
    Server,
    HashMismatch,
    FileInUse,
    AccessDenied,
    InsufficientSpace,
    LaunchFailed,
    WineMissing,
    WineFailed,
}
