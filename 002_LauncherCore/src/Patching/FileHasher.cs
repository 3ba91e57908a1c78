/*
 * Computes a file's SHA-256 as lowercase hex by streaming it through an incremental hash in 1 MiB
 * chunks, reporting each chunk to an optional callback.
 */
using System.Security.Cryptography;

namespace Launcher.Core.Patching;

public static class FileHasher
{
    private const int BufferSize = 1024 * 1024;

    public static async Task<string> Sha256Async(
        string path,
        Action<long>? onBytesRead = null,
        CancellationToken cancellationToken = default)
    {
        await using var stream = new FileStream(
            path, FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, FileOptions.SequentialScan | FileOptions.Asynchronous);

        using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        var buffer = new byte[BufferSize];
        int read;

        while ((read = await stream.ReadAsync(buffer, cancellationToken).ConfigureAwait(false)) > 0)
        {
            hash.AppendData(buffer, 0, read);
            // The callback receives each read's byte count, not a running total, so callers add
            // them up themselves.
            onBytesRead?.Invoke(read);
        }

        return Convert.ToHexStringLower(hash.GetHashAndReset());
    }
}
