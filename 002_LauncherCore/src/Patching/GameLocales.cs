using System.Text;
using System.Text.RegularExpressions;
using Launcher.Core.Api;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Patching;

/// <summary>
/// Locale is an install-time client setting, not a content file. The manifest says which
/// languages are available; Config.wtf is where the installed client records its choice.
/// </summary>
public static partial class GameLocales
{
    private static readonly byte[] Utf8Bom = [0xEF, 0xBB, 0xBF];

    /// <summary>
    /// Priority is the saved choice, then the installed one, then the manifest default, then the
    /// first listed locale; returns null only when the manifest lists no locales.
    /// </summary>
    public static string? Choose(GameManifestDto manifest, string? saved, string? installed = null)
    {
        var locales = manifest.Locales ?? Array.Empty<GameLocaleDto>();
        if (locales.Count == 0) return null;

        // Matching ignores case but returns the manifest's spelling, so callers always get a code
        // the manifest uses.
        string? Find(string? code) => code == null
            ? null
            : locales
                .FirstOrDefault(locale => string.Equals(locale.Code, code, StringComparison.OrdinalIgnoreCase))
                ?.Code;

        return Find(saved) ?? Find(installed) ?? Find(manifest.DefaultLocale) ?? locales[0].Code;
    }

    // Files without a locale are shared; files tagged with a locale belong to that language only.
    public static GameManifestDto ForLocale(GameManifestDto manifest, string? locale)
    {
        if (locale == null) return manifest;
        // This comparison is case-sensitive, so the locale should come from Choose to match the
        // file tags exactly.
        var files = manifest.Files.Where(file => file.Locale is null || file.Locale == locale).ToList();
        // FileCount and TotalSize are recomputed so progress and size checks describe only the
        // narrowed list.
        return manifest with { Files = files, FileCount = files.Count, TotalSize = files.Sum(file => file.Size) };
    }

    public static string ConfigFile(string installDirectory) =>
        Path.Combine(installDirectory, "WTF", "Config.wtf");

    /// <summary>
    /// The locale the installed client records in Config.wtf (the last <c>SET locale</c> line that
    /// names one), or null when there is none or the file can't be read.
    /// </summary>
    public static string? ReadFromConfig(string installDirectory)
    {
        try
        {
            var file = ConfigFile(installDirectory);
            if (!File.Exists(file)) return null;
            return ReadConfig(File.ReadAllBytes(file), out _).Split('\n')
                .Select(line => LocaleLine().Match(line.TrimEnd('\r')).Groups["code"])
                .LastOrDefault(code => code.Success)?.Value;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    // A damaged user preference must never turn into process-fatal native code. Try to
    // make this cosmetic setting as consistent as possible, then let file verification,
    // not the locale, be the gate before launch.
    public static void ApplyToConfig(string installDirectory, string locale, ILogger logger)
    {
        // The code flows into a text patch below, so keep it to exactly four ASCII letters.
        if (locale.Length != 4 || !locale.All(char.IsAsciiLetter)) return;

        var file = ConfigFile(installDirectory);
        var temporaryFile = file + ".tmp";
        var line = $"SET locale \"{locale}\"";
        try
        {
            var content = ReadConfig(File.Exists(file) ? File.ReadAllBytes(file) : [], out var bom);
            // Files that already use CRLF, or have no line breaks at all, get CRLF for new lines;
            // an LF-only file stays LF.
            var carriageReturn = content.Contains("\r\n", StringComparison.Ordinal) ||
                            !content.Contains('\n', StringComparison.Ordinal) ? "\r" : string.Empty;
            var lines = content.Split('\n').ToList();
            var indices = lines
                .Select((existing, index) => (Index: index, Matches: LocaleLine().IsMatch(existing.TrimEnd('\r'))))
                .Where(entry => entry.Matches)
                .Select(entry => entry.Index)
                .ToList();
            // Exactly one line already holding this setting means nothing changes, and the file is
            // not rewritten.
            if (indices.Count == 1 && lines[indices[0]].TrimEnd('\r').Trim() == line) return;
            if (indices.Count > 0)
            {
                // The first match is replaced in place, keeping its line ending; later matches are
                // removed from the end so earlier indices stay valid.
                lines[indices[0]] = line + (lines[indices[0]].EndsWith('\r') ? "\r" : string.Empty);
                foreach (var duplicate in indices.Skip(1).Reverse())
                {
                    // If it ended the file, make the now-new final line terminal again.
                    if (duplicate == lines.Count - 1) lines[duplicate - 1] = lines[duplicate - 1].TrimEnd('\r');
                    lines.RemoveAt(duplicate);
                }
            }
            else if (lines[^1].Length == 0)
            {
                // Preserve any CRLF style without rewriting possibly user-modified values.
                lines.Insert(lines.Count - 1, line + carriageReturn);
            }
            else { lines[^1] += carriageReturn; lines.Add(line); }
            Directory.CreateDirectory(Path.GetDirectoryName(file)!);
            // Latin1 maps each byte to one char and back, so bytes outside ASCII survive the round
            // trip unchanged.
            File.WriteAllBytes(temporaryFile, [.. bom ? Utf8Bom : [], .. Encoding.Latin1.GetBytes(string.Join('\n', lines))]);
            // Writing to a temporary file and then moving it over the original means readers never
            // see a half-written config.
            File.Move(temporaryFile, file, true);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            LogConfigFailed(logger, file, ex);
            TryDelete(temporaryFile);
        }
    }

    private static string ReadConfig(byte[] content, out bool bom)
    {
        // The BOM is stripped before decoding and written back on save, so the file keeps its
        // original form.
        bom = content.AsSpan().StartsWith(Utf8Bom);
        return Encoding.Latin1.GetString(content, bom ? Utf8Bom.Length : 0,
            content.Length - (bom ? Utf8Bom.Length : 0));
    }

    private static void TryDelete(string file)
    {
        try { File.Delete(file); }
        catch (Exception deleteEx) when (deleteEx is IOException or UnauthorizedAccessException) { }
    }

    [GeneratedRegex("^\\s*SET\\s+locale(?=\\s|$)(?:\\s+\"(?<code>[A-Za-z]{4})\")?", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex LocaleLine();

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo escribir el idioma en {File}")]
    private static partial void LogConfigFailed(ILogger logger, string file, Exception exception);
}
