using System.Collections.Concurrent;
using Launcher.Core.Api;
using Launcher.Core.Platform;

namespace Launcher.Core.Patching;

public sealed record FileIssue(ManifestFileDto File, FileIssueKind Kind);

/// <param name="FilesChecked">Files that reached a verdict.</param>
/// <param name="TotalFiles">Total manifest size in files.</param>
public sealed record VerifyProgress(int FilesChecked, int TotalFiles);

/// <summary>
/// Outcome of checking an installation against its manifest.
/// </summary>
public sealed record VerifyResult(
    IReadOnlyList<FileIssue> Issues,
    int TotalFiles)
{
    /// <summary>
    /// Each count rescans Issues, so IsFreshInstall scans them once per call.
    /// </summary>
    public int MissingCount => Issues.Count(issue => issue.Kind == FileIssueKind.Missing);

    public int MismatchCount => Issues.Count(issue => issue.Kind == FileIssueKind.Mismatch);

    /// <summary>Bytes that would have to be downloaded to repair everything.</summary>
    public long DownloadBytes => Issues.Sum(issue => issue.File.Size);

    /// <summary>
    /// An empty manifest is complete but not a fresh install, since IsFreshInstall requires
    /// TotalFiles above zero.
    /// </summary>
    public bool IsComplete => Issues.Count == 0;

    /// <summary>
    /// True when the install directory holds none of the manifest's files, so
    /// the patcher should offer a full installation rather than a repair.
    /// </summary>
    public bool IsFreshInstall => TotalFiles > 0 && MissingCount == TotalFiles;
}

public sealed class IntegrityChecker : IIntegrityChecker
{
    private readonly LauncherPaths _paths;

    public IntegrityChecker(LauncherPaths paths)
    {
        _paths = paths;
    }

    /// <summary>
    /// Hashing is bound by the disk rather than the CPU, so two workers keep
    /// the disk busy without making an HDD seek between many files at once.
    /// </summary>
    private const int Parallelism = 2;

    public async Task<VerifyResult> VerifyAsync(
        string installDirectory,
        GameManifestDto manifest,
        IProgress<VerifyProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        // Resolve every path up front: a manifest that points outside the
        // install directory is a server bug and must fail before any hashing
        // or deleting happens, not half way through.
        var targets = new List<(ManifestFileDto File, string FullPath)>(manifest.Files.Count);
        foreach (ManifestFileDto file in manifest.Files)
        {
            if (!ManifestPath.TryResolve(installDirectory, file.Path, out string fullPath))
            {
                throw new PatchException(
                    PatchErrorKind.InvalidManifest,
                    file.Path,
                    innerException: null);
            }

            targets.Add((file, fullPath));
        }

        HashCache cache = HashCache.Load(_paths, installDirectory);
        var issues = new ConcurrentBag<(int Order, FileIssue Issue)>();
        int checkedFiles = 0;

        await Parallel.ForEachAsync(
            Enumerable.Range(0, targets.Count),
            new ParallelOptions
            {
                MaxDegreeOfParallelism = Parallelism,
                CancellationToken = cancellationToken
            },
            async (index, token) =>
            {
                (ManifestFileDto file, string fullPath) = targets[index];

                FileIssue? issue = await CheckAsync(file, fullPath, cache, token).ConfigureAwait(false);
                if (issue is not null)
                {
                    issues.Add((index, issue));
                }

                // Counted after the verdict, on whatever thread finished, so reports can arrive
                // out of order; the counter itself only ever increases up to TotalFiles.
                progress?.Report(new VerifyProgress(Interlocked.Increment(ref checkedFiles), targets.Count));
            }).ConfigureAwait(false);

        // Skipped when cancellation or a failure escapes the loop, so hashes computed in that run
        // are not persisted.
        cache.Save();

        // Parallel work would otherwise report issues in a different order on
        // every run, and a stable repair queue is friendlier than a lively one.
        var ordered = issues.OrderBy(item => item.Order).Select(item => item.Issue).ToList();
        return new VerifyResult(ordered, targets.Count);
    }

    private static async Task<FileIssue?> CheckAsync(
        ManifestFileDto file,
        string fullPath,
        HashCache cache,
        CancellationToken cancellationToken)
    {
        var info = new FileInfo(fullPath);
        if (!info.Exists)
        {
            // Drops the stale entry so a later file at this path is never compared against the old
            // record.
            cache.Remove(file.Path);
            return new FileIssue(file, FileIssueKind.Missing);
        }

        // Once installed, the game legitimately mutates these (settings,
        // savegames, cutscenes), so only their existence is checked.
        if (file.InstallOnce)
        {
            // InstallOnce files never reach the hash or cache, so edits to them are never
            // reported.
            return null;
        }

        // The size is already in the manifest, so a size mismatch settles it
        // without reading (let alone hashing) the file at all.
        if (info.Length != file.Size)
        {
            return new FileIssue(file, FileIssueKind.Mismatch);
        }

        // Cached against size + last-write time, so an unchanged file is not
        // hashed again.
        string? sha256 = cache.Get(file.Path, info);
        // A cache miss or a changed file falls through to hashing; a hit skips reading entirely.
        if (sha256 is null)
        {
            try
            {
                sha256 = await FileHasher.Sha256Async(fullPath, cancellationToken: cancellationToken)
                    .ConfigureAwait(false);
                // Only stored after a successful hash, so a failed read leaves no entry.
                cache.Set(file.Path, info, sha256);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                // File vanished or locked between the size check and open.
                return new FileIssue(file, FileIssueKind.Mismatch);
            }
        }

        // Case-insensitive because hex digests may arrive upper or lower case; the cache stores
        // whatever the hasher produced.
        return string.Equals(sha256, file.Sha256, StringComparison.OrdinalIgnoreCase)
            ? null
            : new FileIssue(file, FileIssueKind.Mismatch);
    }
}
