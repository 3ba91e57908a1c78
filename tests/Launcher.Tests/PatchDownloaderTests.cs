/*
 * Runs PatchDownloader over a fake HTTP handler and a temp folder. The manifest has two files: a
 * small executable and a 300,000-byte data file whose path holds a space. The tests cover a full
 * download with progress, a hash mismatch, falling back from a failing source to the next, and
 * resuming a cancelled download through a Range request.
 */
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Launcher.Core.Api;
using Launcher.Core.Patching;
using Microsoft.Extensions.Logging.Abstractions;

namespace Launcher.Tests;

public class PatchDownloaderTests
{
    private const string FilesPath = "clients/main/1.2.0";
    private static readonly DownloadSource Main = new(1, "Main", new Uri("http://127.0.0.1/main/"));
    private static readonly DownloadSource Backup = new(2, "Backup", new Uri("http://127.0.0.1/backup"));
    private static readonly byte[] Exe = Encoding.ASCII.GetBytes("game executable");
    private static readonly byte[] Data = Encoding.ASCII.GetBytes(new string('d', 300_000));

    [Fact]
    public async Task Download_writes_the_files_with_the_manifest_hashes()
    {
        var directory = TestApi.TempDirectory();
        var handler = new FakeHandler(request => Content(request, Exe, Data));
        var reports = new Reports();

        await Downloader(handler).DownloadAsync(directory, [Main], FilesPath, Manifest(), reports);

        // The second request is for the data entry. Its URL is the source's base, then FilesPath,
        // then the manifest path with its space escaped as %20.
        Assert.Equal("http://127.0.0.1/main/clients/main/1.2.0/Data/a%20b.dat", handler.Requests[1].RequestUri!.AbsoluteUri);
        Assert.Equal(Exe, File.ReadAllBytes(Path.Combine(directory, "Game.exe")));
        Assert.Equal(Data, File.ReadAllBytes(Path.Combine(directory, "Data", "a b.dat")));
        Assert.Empty(Directory.GetFiles(directory, "*.nzpart", SearchOption.AllDirectories));
        var last = reports.All[^1];
        // The final report counts both files as done, and its downloaded bytes equal its total.
        Assert.Equal((2, 2, last.TotalBytes), (last.FilesCompleted, last.TotalFiles, last.BytesDownloaded));
    }

    [Fact]
    public async Task Wrong_hash_ends_in_hash_mismatch_and_leaves_no_file()
    {
        var directory = TestApi.TempDirectory();
        // The data file's body is replaced, so its bytes no longer match the manifest's SHA-256.
        var handler = new FakeHandler(request => Content(request, Exe, Encoding.ASCII.GetBytes("tampered")));

        var error = await Assert.ThrowsAsync<PatchException>(
            () => Downloader(handler).DownloadAsync(directory, [Main], FilesPath, Manifest()));

        // The error names the failing file and a count of one. The good executable stays on disk
        // while the Data folder is left empty.
        Assert.Equal((PatchErrorKind.HashMismatch, "Data/a b.dat", 1), (error.Kind, error.FilePath, error.FailedFiles));
        Assert.True(File.Exists(Path.Combine(directory, "Game.exe")));
        Assert.Empty(Directory.GetFiles(Path.Combine(directory, "Data")));
    }

    [Fact]
    public async Task Failing_source_falls_back_to_the_next_and_progress_names_it()
    {
        var directory = TestApi.TempDirectory();
        // Every request under /main/ answers 503, and the rest are served from the backup.
        var handler = new FakeHandler(request => request.RequestUri!.AbsolutePath.StartsWith("/main/")
            ? new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
            : Content(request, Exe, Data));
        var reports = new Reports();

        await Downloader(handler).DownloadAsync(directory, [Main, Backup], FilesPath, Manifest(), reports);

        // Main is tried once. After that failure, the remaining file goes straight to Backup.
        Assert.Single(handler.Requests, request => request.RequestUri!.AbsolutePath.StartsWith("/main/"));
        Assert.Equal(Data, File.ReadAllBytes(Path.Combine(directory, "Data", "a b.dat")));
        Assert.Equal(Backup, reports.All[^1].Source);
    }

    [Fact]
    public async Task Cancelled_download_resumes_the_partial_file_on_the_next_call()
    {
        var directory = TestApi.TempDirectory();
        // Serves the first 1000 bytes of the data file, then hangs.
        var stalled = new StallingStream(Data[..1000]);
        // The executable always downloads whole. The data file stalls on a plain request, and when
        // a Range header is sent it answers 206 with the bytes from 1000 on.
        var handler = new FakeHandler(request => request.RequestUri!.AbsolutePath.EndsWith(".exe") ? Content(request, Exe, Data)
            : request.Headers.Range is null ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StreamContent(stalled) }
            : new HttpResponseMessage(HttpStatusCode.PartialContent) { Content = new ByteArrayContent(Data[1000..]) });
        var downloader = Downloader(handler);
        using var pause = new CancellationTokenSource();

        var first = downloader.DownloadAsync(directory, [Main], FilesPath, Manifest(), null, pause.Token);
        // Waiting for the stall makes sure the 1000 bytes were read before the cancel.
        await stalled.Stalled.Task;
        pause.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => first);
        handler.Requests.Clear();
        await downloader.DownloadAsync(directory, [Main], FilesPath, Manifest());

        // Game.exe was already in place, so only the rest of the data file is asked for.
        Assert.Equal(1000, Assert.Single(handler.Requests).Headers.Range!.Ranges.Single().From);
        Assert.Equal(Data, File.ReadAllBytes(Path.Combine(directory, "Data", "a b.dat")));
    }

    private static List<ManifestFileDto> Manifest() => [Entry("Game.exe", Exe), Entry("Data/a b.dat", Data)];

    // Upper-case hex, as a manifest may carry it.
    private static ManifestFileDto Entry(string path, byte[] content) =>
        new(path, content.Length, Convert.ToHexString(SHA256.HashData(content)));

    private static PatchDownloader Downloader(FakeHandler handler) =>
        new(new HttpClient(handler), NullLogger<PatchDownloader>.Instance);

    /// <summary>
    /// Chooses the body by whether the path ends in .exe, so every other path gets the data bytes.
    /// </summary>
    private static HttpResponseMessage Content(HttpRequestMessage request, byte[] exe, byte[] data) =>
        new(HttpStatusCode.OK)
        {
            Content = new ByteArrayContent(request.RequestUri!.AbsolutePath.EndsWith(".exe") ? exe : data),
        };

    /// <summary>Keeps every report, on the downloader's own thread.</summary>
    private sealed class Reports : IProgress<DownloadProgress>
    {
        public List<DownloadProgress> All { get; } = [];

        public void Report(DownloadProgress value) => All.Add(value);
    }

    /// <summary>Sends its bytes, then hangs until the read is cancelled, like a stalled connection.</summary>
    private sealed class StallingStream(byte[] head) : MemoryStream(head)
    {
        /// <summary>
        /// Continuations run asynchronously, so the awaiting test does not resume inline inside
        /// ReadAsync.
        /// </summary>
        public TaskCompletionSource Stalled { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {
            var read = await base.ReadAsync(buffer, cancellationToken);
            if (read > 0)
            {
                return read;
            }

            Stalled.TrySetResult();
            // Ends only when the token is cancelled, and then Task.Delay throws, so the read ends
            // in cancellation.
            await Task.Delay(Timeout.Infinite, cancellationToken);
            return 0;
        }
    }
}
