using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Launcher.Core.Platform;

namespace Launcher.Core.Patching;

/// <summary>
/// Remembers the SHA-256 of files that were already verified, keyed by
/// relative path and validated against size + last-write time. It is purely
/// an optimization: it never substitutes for a recomputed hash when a file
/// has changed, so a stale or lost cache only costs time, never correctness.
/// </summary>
internal sealed class HashCache
{
    private readonly string _file;
    private readonly Dictionary<string, HashCacheEntry> _entries;
    private readonly Lock _gate = new();

    private HashCache(string file, Dictionary<string, HashCacheEntry> entries)
    {
        _file = file;
        _entries = entries;
    }

    /// <summary>
    /// One cache file per installation, stored outside the install directory
    /// (which must contain nothing but game files) under a name derived from
    /// the install path.
    /// </summary>
    public static HashCache Load(LauncherPaths paths, string installDirectory)
    {
        // The path is upper-cased before hashing so that casings of one directory share a cache
        // file; only the first 16 hex characters of the digest name the file.
        string key = Convert.ToHexStringLower(
            SHA256.HashData(Encoding.UTF8.GetBytes(
                Path.GetFullPath(installDirectory).ToUpperInvariant())))[..16];

        string file = Path.Combine(paths.HashCacheDirectory, key + ".json");
        try
        {
            if (File.Exists(file))
            {
                using FileStream stream = File.OpenRead(file);
                var loaded = JsonSerializer.Deserialize(
                    stream, HashCacheJsonContext.Default.DictionaryStringHashCacheEntry);
                // Re-wrapped so lookups ignore case, since the deserialized dictionary carries the
                // default ordinal comparer; a null document ("null" in the file) becomes an empty
                // cache.
                var entries = new Dictionary<string, HashCacheEntry>(
                    loaded ?? new Dictionary<string, HashCacheEntry>(),
                    StringComparer.OrdinalIgnoreCase);
                return new HashCache(file, entries);
            }
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            // An unreadable cache is simply rebuilt as files are hashed.
        }

        return new HashCache(file, new Dictionary<string, HashCacheEntry>(StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Returns the cached hash when the on-disk file still matches the
    /// recorded size and last-write time; otherwise null meaning "hash it".
    /// </summary>
    public string? Get(string relativePath, FileInfo file)
    {
        using (_gate.EnterScope())
        {
            // Both size and last-write ticks must match exactly; any touch of the file drops the
            // cached hash and forces a re-read.
            return _entries.TryGetValue(relativePath, out HashCacheEntry entry)
                && entry.Size == file.Length
                && entry.LastWriteTicks == file.LastWriteTimeUtc.Ticks
                    ? entry.Sha256
                    : null;
        }
    }

    public void Set(string relativePath, FileInfo file, string sha256)
    {
        using (_gate.EnterScope())
        {
            // Records the size and time seen by the caller's FileInfo, taken before hashing, so a
            // file written during hashing no longer matches on the next run.
            _entries[relativePath] = new HashCacheEntry(
                file.Length, file.LastWriteTimeUtc.Ticks, sha256);
        }
    }

    public void Remove(string relativePath)
    {
        using (_gate.EnterScope())
        {
            // Removing an absent key is a no-op, so missing files can call this every time.
            _entries.Remove(relativePath);
        }
    }

    /// <summary>Best effort: a failed save just means re-hashing later.</summary>
    public void Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file)!);

            // Writing to a temporary file and then moving it over the real one means a crash
            // mid-write leaves the previous cache intact rather than a truncated one.
            string temporaryFile = _file + ".tmp";
            // Serialization holds the lock so no worker mutates the dictionary while it is
            // enumerated.
            using (_gate.EnterScope())
            {
                File.WriteAllText(temporaryFile, JsonSerializer.Serialize(
                    _entries, HashCacheJsonContext.Default.DictionaryStringHashCacheEntry));
            }

            File.Move(temporaryFile, _file, overwrite: true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
        }
    }
}
