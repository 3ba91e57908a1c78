/*
 * Builds a manifest from a game folder by hashing every file under it in case-insensitive path
 * order, skipping partial download files and rejecting any path the manifest path rules forbid.
 * The named executable must be among the hashed files, and the stored executable path takes the
 * casing of the file actually found. Serialization goes through a generated JSON context, and a
 * separate helper picks a likely executable from the folder's top level.
 */
using System.Text.Json;
using Launcher.Core.Api;

namespace Launcher.Core.Patching;

public static class ManifestBuilder
{
    public static async Task<ManifestDocument> BuildAsync(
        string directory,
        string version,
        string executable,
        IProgress<string>? progress = null,
        CancellationToken cancellationToken = default)
    {
        var root = Path.GetFullPath(directory);
        if (!Directory.Exists(root))
        {
            throw new DirectoryNotFoundException(root);
        }

        var files = new List<ManifestFileDto>();
        foreach (var file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).Order(StringComparer.OrdinalIgnoreCase))
        {
            // Paths are stored relative with forward slashes, so data\patch.mpq under the root
            // becomes data/patch.mpq.
            var relative = Path.GetRelativePath(root, file).Replace(Path.DirectorySeparatorChar, '/');
            // Leftovers ending in the downloader's partial suffix are skipped so incomplete
            // downloads never get listed or hashed.
            if (relative.EndsWith(PatchDownloader.PartSuffix, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            if (!ManifestPath.IsSafeRelative(relative))
            {
                throw new InvalidOperationException($"Ruta no válida para el manifiesto: {relative}");
            }

            progress?.Report(relative);
            var hash = await FileHasher.Sha256Async(file, null, cancellationToken).ConfigureAwait(false);
            files.Add(new ManifestFileDto(relative, new FileInfo(file).Length, hash, null, false));
        }

        var normalizedExecutable = executable.Replace('\\', '/');
        // An exact-case match wins, then any case match, so an argument like wow.exe still
        // resolves to the file's real path Wow.exe.
        var executableFile = files.FirstOrDefault(file => string.Equals(file.Path, normalizedExecutable, StringComparison.Ordinal))
                             ?? files.FirstOrDefault(file => string.Equals(file.Path, normalizedExecutable, StringComparison.OrdinalIgnoreCase))
                             ?? throw new InvalidOperationException($"El ejecutable {executable} no está en la carpeta.");
        return new ManifestDocument(version, executableFile.Path, files);
    }

    public static string Serialize(ManifestDocument document) => JsonSerializer.Serialize(
        document,
        ManifestJsonContext.Default.ManifestDocument);

    /// <summary>Devuelve Wow.exe si existe; si no, el único .exe del nivel superior; si hay varios y ninguno es Wow.exe, null.</summary>
    public static string? FindExecutable(string directory)
    {
        var executables = Directory.EnumerateFiles(directory, "*.exe", SearchOption.TopDirectoryOnly).Select(Path.GetFileName).OfType<string>().ToList();
        var executable = executables.FirstOrDefault(name => string.Equals(name, "Wow.exe", StringComparison.OrdinalIgnoreCase));
        if (executable is null)
        {
            // Several executables with no Wow.exe among them, or no executables at all, both give
            // null.
            if (executables.Count != 1)
            {
                return null;
            }
            executable = executables[0];
        }
        return executable;
    }
}
