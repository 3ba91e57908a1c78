using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using Launcher.Core.Api;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Patching;

/// <summary>
/// Fetches manifest files one after another into the install folder. Each file is written to a
/// ".nzpart" file beside its target and moved into place only once its size and SHA-256 match.
/// </summary>
public sealed partial class PatchDownloader : IPatchDownloader
{
    /// <summary>The suffix ManifestBuilder leaves out, so a partial file never enters a manifest.</summary>
    internal const string PartSuffix = ".nzpart";

    private const int BufferSize = 81920;
    private static readonly TimeSpan ReportInterval = TimeSpan.FromMilliseconds(250);
    private static readonly TimeSpan ConnectionPoll = TimeSpan.FromSeconds(2);

    private readonly HttpClient _httpClient;
    private readonly ILogger<PatchDownloader> _logger;

    public PatchDownloader(HttpClient httpClient, ILogger<PatchDownloader> logger)
    {
        _httpClient = httpClient;
        _logger = logger;
    }

    public async Task DownloadAsync(string installDirectory, IReadOnlyList<DownloadSource> sources, string filesPath,
        IReadOnlyList<ManifestFileDto> files, IProgress<DownloadProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        // Every path is resolved before anything is written, so a manifest pointing outside the
        // install folder fails without touching the disk.
        var targets = new List<(ManifestFileDto File, string FullPath)>(files.Count);
        foreach (var file in files)
        {
            if (!ManifestPath.TryResolve(installDirectory, file.Path, out var fullPath))
            {
                throw new PatchException(PatchErrorKind.InvalidManifest, file.Path);
            }

            targets.Add((file, fullPath));
        }

        var tracker = new Tracker(progress, targets.Sum(target => target.File.Size), targets.Count, sources[0]);
        var sourceIndex = 0;
        var failed = new List<string>();
        string? current = null;

        try
        {
            Directory.CreateDirectory(installDirectory);
            EnsureSpace(installDirectory, targets);
            tracker.Report(force: true);

            foreach (var (file, target) in targets)
            {
                current = file.Path;
                tracker.CurrentFile = file.Path;

                // A resume after a pause gets the same list again, so files finished before it
                // are only checked, not fetched again.
                if (await IsInPlaceAsync(file, target, cancellationToken).ConfigureAwait(false))
                {
                    tracker.Done += file.Size;
                    tracker.Files++;
                    tracker.Report();
                    continue;
                }

                var part = target + PartSuffix;
                Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                // Bytes already in the part file count as done, so the bar resumes where it was.
                tracker.Done += ResumableLength(part, file);

                while (true)
                {
                    var source = sources[sourceIndex];
                    try
                    {
                        var url = ManifestPath.BuildFileUrl(source.BaseUrl, filesPath, file.Path);
                        await FetchAsync(url, part, file, tracker, cancellationToken).ConfigureAwait(false);
                        break;
                    }
                    catch (PatchException failure) when (failure.Kind is PatchErrorKind.Network or PatchErrorKind.Server)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // With no network at all every source would fail the same way, so the
                        // download waits and then retries the same source.
                        if (failure.Kind == PatchErrorKind.Network && !NetworkInterface.GetIsNetworkAvailable())
                        {
                            await WaitForConnectionAsync(tracker, cancellationToken).ConfigureAwait(false);
                            continue;
                        }

                        if (sourceIndex == sources.Count - 1)
                        {
                            throw;
                        }

                        // The download stays on the next source for the remaining files too.
                        sourceIndex++;
                        LogSourceFailed(_logger, source.Name, failure.Kind, failure.StatusCode, sources[sourceIndex].Name);
                        tracker.Source = sources[sourceIndex];
                        tracker.Report(force: true);
                    }
                }

                if (await MatchesAsync(file, part, cancellationToken).ConfigureAwait(false))
                {
                    File.Move(part, target, overwrite: true);
                    tracker.Files++;
                }
                else
                {
                    // A bad copy is dropped and the rest go on; the error at the end counts them
                    // all.
                    File.Delete(part);
                    failed.Add(file.Path);
                    LogHashMismatch(_logger, file.Path);
                }

                tracker.Report();
            }
        }
        catch (UnauthorizedAccessException exception)
        {
            throw new PatchException(PatchErrorKind.AccessDenied, current, exception);
        }
        catch (IOException exception) when (IsDiskFull(exception))
        {
            throw new PatchException(PatchErrorKind.InsufficientSpace, current, exception)
            {
                RequiredBytes = tracker.TotalBytes - tracker.Done,
            };
        }
        catch (IOException exception)
        {
            // Network read errors are turned into PatchException earlier, so what lands here is
            // a local file that could not be opened, replaced or hashed.
            throw new PatchException(PatchErrorKind.FileInUse, current, exception);
        }

        tracker.Report(force: true);

        if (failed.Count > 0)
        {
            throw new PatchException(PatchErrorKind.HashMismatch, failed[0]) { FailedFiles = failed.Count };
        }
    }

    private async Task FetchAsync(Uri url, string part, ManifestFileDto file, Tracker tracker,
        CancellationToken cancellationToken)
    {
        var resumable = ResumableLength(part, file);
        using var request = new HttpRequestMessage(HttpMethod.Get, url);
        // A part left by a pause or by a failed source continues where it stopped.
        if (resumable > 0)
        {
            request.Headers.Range = new RangeHeaderValue(resumable, null);
        }

        HttpResponseMessage response;
        try
        {
            response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
                .ConfigureAwait(false);
        }
        catch (Exception exception) when (IsNetworkFailure(exception, cancellationToken))
        {
            throw new PatchException(PatchErrorKind.Network, file.Path, exception);
        }

        using (response)
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new PatchException(PatchErrorKind.Server, file.Path) { StatusCode = (int)response.StatusCode };
            }

            // A server that ignores the range sends the whole file, which then replaces the part.
            var append = resumable > 0 && response.StatusCode == HttpStatusCode.PartialContent;
            if (!append)
            {
                tracker.Done -= resumable;
            }

            await using var output = new FileStream(part, append ? FileMode.Append : FileMode.Create, FileAccess.Write,
                FileShare.None, BufferSize, useAsync: true);
            await using var body = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
            var buffer = new byte[BufferSize];
            int read;
            while ((read = await ReadAsync(body, buffer, file, cancellationToken).ConfigureAwait(false)) > 0)
            {
                await output.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
                tracker.Received(read);
            }
        }
    }

    private static async Task<int> ReadAsync(Stream body, byte[] buffer, ManifestFileDto file,
        CancellationToken cancellationToken)
    {
        try
        {
            return await body.ReadAsync(buffer, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception exception) when (IsNetworkFailure(exception, cancellationToken))
        {
            throw new PatchException(PatchErrorKind.Network, file.Path, exception);
        }
    }

    private async Task WaitForConnectionAsync(Tracker tracker, CancellationToken cancellationToken)
    {
        LogWaitingForConnection(_logger);
        tracker.Waiting = true;
        tracker.Report(force: true);
        while (!NetworkInterface.GetIsNetworkAvailable())
        {
            await Task.Delay(ConnectionPoll, cancellationToken).ConfigureAwait(false);
        }

        tracker.Waiting = false;
        tracker.Report(force: true);
    }

    private static async Task<bool> IsInPlaceAsync(ManifestFileDto file, string target,
        CancellationToken cancellationToken) =>
        File.Exists(target) && await MatchesAsync(file, target, cancellationToken).ConfigureAwait(false);

    private static async Task<bool> MatchesAsync(ManifestFileDto file, string path, CancellationToken cancellationToken)
    {
        // The size settles most bad copies without reading them; the manifest's hash may be in
        // either case.
        return new FileInfo(path).Length == file.Size
            && string.Equals(
                await FileHasher.Sha256Async(path, null, cancellationToken).ConfigureAwait(false),
                file.Sha256,
                StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Length of a part file worth continuing; a missing, full-size or longer part gives 0.
    /// </summary>
    private static long ResumableLength(string part, ManifestFileDto file)
    {
        var info = new FileInfo(part);
        return info.Exists && info.Length < file.Size ? info.Length : 0;
    }

    private static void EnsureSpace(string installDirectory, List<(ManifestFileDto File, string FullPath)> targets)
    {
        // Targets already of the manifest's size are most likely finished before a pause, and
        // parts count for what they hold, so neither is asked for again.
        var required = targets
            .Where(target => new FileInfo(target.FullPath) is not { Exists: true } info || info.Length != target.File.Size)
            .Sum(target => target.File.Size - ResumableLength(target.FullPath + PartSuffix, target.File));

        long available;
        try
        {
            available = new DriveInfo(Path.GetFullPath(installDirectory)).AvailableFreeSpace;
        }
        catch (Exception exception) when (exception is ArgumentException or IOException)
        {
            // A network share has no drive to ask; a full disk is then caught while writing.
            return;
        }

        if (required > available)
        {
            throw new PatchException(PatchErrorKind.InsufficientSpace) { RequiredBytes = required };
        }
    }

    /// <summary>
    /// A timeout, such as the 15 s connect limit, arrives as a cancellation the caller did not
    /// ask for.
    /// </summary>
    private static bool IsNetworkFailure(Exception exception, CancellationToken cancellationToken) =>
        !cancellationToken.IsCancellationRequested
        && exception is HttpRequestException or IOException or OperationCanceledException;

    /// <summary>ERROR_DISK_FULL and ERROR_HANDLE_DISK_FULL on Windows, ENOSPC elsewhere.</summary>
    private static bool IsDiskFull(IOException exception) =>
        exception.HResult is unchecked((int)0x80070070) or unchecked((int)0x80070027) or 28;

    /// <summary>
    /// Running totals of one call. Reports come at most every 250 ms unless forced, and the speed
    /// is smoothed over those intervals from bytes actually received.
    /// </summary>
    private sealed class Tracker(IProgress<DownloadProgress>? progress, long totalBytes, int totalFiles,
        DownloadSource source)
    {
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private TimeSpan _lastReport;
        private TimeSpan _lastSample;
        private long _received;
        private long _receivedAtSample;
        private double _speed;

        public long TotalBytes => totalBytes;

        public long Done { get; set; }

        public int Files { get; set; }

        public DownloadSource Source { get; set; } = source;

        public string? CurrentFile { get; set; }

        public bool Waiting { get; set; }

        public void Received(int count)
        {
            _received += count;
            Done += count;
            Report();
        }

        public void Report(bool force = false)
        {
            var now = _clock.Elapsed;
            if (!force && now - _lastReport < ReportInterval)
            {
                return;
            }

            var sampled = now - _lastSample;
            if (sampled >= ReportInterval)
            {
                var rate = (_received - _receivedAtSample) / sampled.TotalSeconds;
                _speed = _speed > 0 ? _speed * 0.7 + rate * 0.3 : rate;
                _lastSample = now;
                _receivedAtSample = _received;
            }

            _lastReport = now;
            progress?.Report(new DownloadProgress(Done, totalBytes, Files, totalFiles, Waiting ? 0 : _speed, Source,
                CurrentFile, Waiting));
        }
    }

    [LoggerMessage(Level = LogLevel.Warning, Message = "El nodo {Name} falló ({Kind} {Status}); la descarga sigue en {Next}")]
    private static partial void LogSourceFailed(ILogger logger, string name, PatchErrorKind kind, int? status, string next);

    [LoggerMessage(Level = LogLevel.Information, Message = "Sin conexión; la descarga espera a la red")]
    private static partial void LogWaitingForConnection(ILogger logger);

    [LoggerMessage(Level = LogLevel.Warning, Message = "{Path} no coincide con el manifiesto")]
    private static partial void LogHashMismatch(ILogger logger, string path);
}
