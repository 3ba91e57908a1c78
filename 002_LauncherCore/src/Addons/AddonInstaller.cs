/*
 * Downloads an addon over HTTP to a temporary file under size limits, then either unpacks it into
 * the game's Interface/AddOns folder or saves it to a downloads folder. InstallAsync validates the
 * URL and sends HTML responses for link downloads to the browser. It streams the body, and
 * extracts only when a game directory exists and the file starts with the ZIP signature. Extract
 * checks the entry count, the total declared size and every path before it writes anything.
 * Deleting the temporary file is attempted on every path.
 */
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Launcher.Core.Addons;

public sealed record AddonInstallResult(AddonInstallOutcome Outcome, string Location, IReadOnlyList<string> Folders);

public sealed class AddonInstallException(string message, Exception? innerException = null)
    : Exception(message, innerException);

public sealed partial class AddonInstaller(HttpClient httpClient, IOptions<ApiOptions> apiOptions,
    ILogger<AddonInstaller> logger) : IAddonInstaller
{
    /// <summary>
    /// Limits: 1 GiB downloaded, 4 GiB of declared uncompressed size, and 20,000 entries per
    /// archive.
    /// </summary>
    internal const long MaxDownloadBytes = 1024L * 1024 * 1024;
    internal const long MaxExtractedBytes = 4L * 1024 * 1024 * 1024;
    internal const int MaxEntries = 20_000;

    internal string DownloadsDirectory { get; set; } = Path.Combine(UserDirectories.Downloads(), "NorneTia Addons");

    public static string AddOnsDirectory(string gameDirectory) =>
        Path.Combine(gameDirectory, "Interface", "AddOns");

    public async Task<AddonInstallResult> InstallAsync(AddonDownloadDto download, string slug,
        string? gameDirectory, IProgress<double>? progress = null, CancellationToken cancellationToken = default)
    {
        if (!SafeUrl.TryParseWebUrl(download.Url, apiOptions.Value.AllowInsecureHttp, out var uri))
        {
            throw new AddonInstallException("URL de descarga no válida.");
        }

        using var response = await httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
            .ConfigureAwait(false);
        var mediaType = response.Content.Headers.ContentType?.MediaType ?? string.Empty;
        // This runs before the status check, so an HTML response for a link download yields
        // OpenInBrowser even when the status is not successful.
        if (download.Kind == "link" && mediaType.StartsWith("text/html", StringComparison.OrdinalIgnoreCase))
        {
            return new AddonInstallResult(AddonInstallOutcome.OpenInBrowser, uri.AbsoluteUri, []);
        }

        if (!response.IsSuccessStatusCode)
        {
            throw new AddonInstallException($"El servidor respondió {(int)response.StatusCode}.");
        }

        // A missing Content-Length makes this comparison false; the running byte count in
        // CopyWithLimitAsync still enforces the limit.
        if (response.Content.Headers.ContentLength > MaxDownloadBytes)
        {
            throw new AddonInstallException("El fichero es demasiado grande.");
        }

        // Prefers Content-Disposition's filename*, then filename, then the download's own name;
        // the name is used only when the file is saved rather than extracted.
        var name = response.Content.Headers.ContentDisposition?.FileNameStar
            ?? response.Content.Headers.ContentDisposition?.FileName ?? download.FileName;
        var fileName = SafeFileName(name, slug);
        var temporary = Path.Combine(Path.GetTempPath(), "nornetia-addon-" + Guid.NewGuid().ToString("N") + ".tmp");
        try
        {
            await CopyWithLimitAsync(response, temporary, progress, cancellationToken).ConfigureAwait(false);
            if (gameDirectory is not null && Directory.Exists(gameDirectory) && IsZip(temporary))
            {
                var addOns = AddOnsDirectory(gameDirectory);
                var folders = Extract(temporary, addOns);
                LogInstalled(logger, slug, addOns);
                return new AddonInstallResult(AddonInstallOutcome.Installed, addOns, folders);
            }

            Directory.CreateDirectory(DownloadsDirectory);
            var destination = UniquePath(Path.Combine(DownloadsDirectory, fileName));
            File.Move(temporary, destination);
            return new AddonInstallResult(AddonInstallOutcome.Saved, destination, []);
        }
        finally
        {
            TryDelete(temporary);
        }
    }

    internal static IReadOnlyList<string> Extract(string zipFile, string addOnsDirectory)
    {
        using var archive = ZipFile.OpenRead(zipFile);
        // Entry Length is the uncompressed size recorded in the archive, so oversized archives are
        // rejected before any file is written.
        if (archive.Entries.Count > MaxEntries || archive.Entries.Sum(entry => entry.Length) > MaxExtractedBytes)
        {
            throw new AddonInstallException("El ZIP es demasiado grande.");
        }

        var root = Path.GetFullPath(addOnsDirectory);
        // The trailing separator stops a sibling folder such as AddOnsX from passing the
        // StartsWith check.
        var prefix = root + Path.DirectorySeparatorChar;
        var targets = new List<(ZipArchiveEntry Entry, string Target)>();
        foreach (var entry in archive.Entries)
        {
            var name = entry.FullName.Replace('\\', '/');
            if (name.EndsWith('/'))
            {
                continue;
            }

            var target = Path.GetFullPath(Path.Combine(root, name));
            // Rejects entries that resolve outside the root or contain an empty or .. segment,
            // which covers leading slashes and doubled slashes like a//b.
            if (!target.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)
                || name.Split('/').Any(segment => segment is ".." or ""))
            {
                throw new AddonInstallException("El ZIP contiene rutas no válidas.");
            }

            targets.Add((entry, target));
        }

        // Writing starts only after every entry has passed validation, so one bad path leaves the
        // folder untouched; existing files are overwritten.
        foreach (var (entry, target) in targets)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            entry.ExtractToFile(target, overwrite: true);
        }

        // Returns the distinct first folder of each extracted file, sorted case-insensitively:
        // MyAddon/MyAddon.toc and MyAddon/core.lua yield MyAddon, while a top-level readme.txt
        // adds nothing.
        return targets.Select(target => Path.GetRelativePath(root, target.Target)
            .Split(Path.DirectorySeparatorChar))
            .Where(segments => segments.Length > 1)
            .Select(segments => segments[0])
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(name => name, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    internal static string SafeFileName(string? candidate, string slug)
    {
        // Strips directory parts and surrounding quotes, then removes invalid file-name
        // characters. A blank result, or one starting with a dot, falls back to the slug's ASCII
        // letters, digits, hyphens and underscores plus .zip, so slug "my addon!" gives
        // myaddon.zip, or addon.zip if nothing survives.
        var name = Path.GetFileName((candidate ?? string.Empty).Trim().Trim('"'));
        name = new string(name.Where(character => !Path.GetInvalidFileNameChars().Contains(character)).ToArray());
        if (string.IsNullOrWhiteSpace(name) || name.StartsWith('.'))
        {
            name = new string(slug.Where(character => char.IsAsciiLetterOrDigit(character) || character is '-' or '_')
                .ToArray());
            name = (name.Length > 0 ? name : "addon") + ".zip";
        }

        // Longer names keep their last 120 characters, so the extension survives.
        return name.Length <= 120 ? name : name[^120..];
    }

    private static async Task CopyWithLimitAsync(HttpResponseMessage response, string destination,
        IProgress<double>? progress, CancellationToken cancellationToken)
    {
        var total = response.Content.Headers.ContentLength;
        await using var source = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        await using var target = File.Create(destination);
        var buffer = new byte[81920];
        long written = 0;
        int read;
        // The running total is checked before each chunk is written, so the file never holds more
        // than MaxDownloadBytes.
        while ((read = await source.ReadAsync(buffer, cancellationToken).ConfigureAwait(false)) > 0)
        {
            written += read;
            if (written > MaxDownloadBytes)
            {
                throw new AddonInstallException("El fichero es demasiado grande.");
            }

            await target.WriteAsync(buffer.AsMemory(0, read), cancellationToken).ConfigureAwait(false);
            // Progress is reported only when Content-Length was positive, and is capped at 1 if
            // the body runs longer than announced.
            if (total > 0)
            {
                progress?.Report(Math.Min(1d, (double)written / total.Value));
            }
        }
    }

    private static bool IsZip(string file)
    {
        Span<byte> signature = stackalloc byte[4];
        using var stream = File.OpenRead(file);
        // Matches the four-byte ZIP local file header signature; files shorter than four bytes
        // count as not ZIP.
        return stream.Read(signature) == 4 && signature[0] == 'P' && signature[1] == 'K'
            && signature[2] == 0x03 && signature[3] == 0x04;
    }

    private static string UniquePath(string path)
    {
        if (!File.Exists(path))
        {
            return path;
        }

        var directory = Path.GetDirectoryName(path)!;
        var name = Path.GetFileNameWithoutExtension(path);
        var extension = Path.GetExtension(path);
        // For an existing mod.zip this tries mod (2).zip, mod (3).zip and so on, and returns the
        // first free name.
        for (var suffix = 2; ; suffix++)
        {
            var candidate = Path.Combine(directory, $"{name} ({suffix}){extension}");
            if (!File.Exists(candidate))
            {
                return candidate;
            }
        }
    }

    private static void TryDelete(string path)
    {
        // Delete failures are ignored so that cleanup in the finally block cannot replace the
        // original result or exception.
        try
        {
            File.Delete(path);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
        }
    }

    [LoggerMessage(Level = LogLevel.Information, Message = "Addon {Slug} instalado en {Directory}")]
    private static partial void LogInstalled(ILogger logger, string slug, string directory);
}
