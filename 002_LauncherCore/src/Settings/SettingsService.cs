/*
 * Loads the launcher settings once in the constructor into a single Current instance and keeps the
 * active UI language separate from the stored choice. Every change goes through Update, which
 * changes Current and rewrites settings.json under a lock, first to a temporary file and then with
 * an overwriting move. The language comes from the stored choice, then the system UI culture, then
 * English. ApplyUserLocale can replace it only while nothing is stored. I/O and access errors, and
 * malformed JSON on load, are logged instead of thrown.
 */
using System.Globalization;
using System.Text.Json;
using Launcher.Core.Api;
using Launcher.Core.Localization;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Launcher.Core.Settings;

/// Ajustes persistidos del launcher. Las escrituras son atómicas y no lanzan excepciones:
/// los ajustes nunca deben tumbar el arranque.
public sealed partial class SettingsService : ISettingsService, ILanguageProvider
{
    /// <summary>
    /// The built-in codes. NormalizeBuiltIn accepts only these two.
    /// </summary>
    private static readonly string[] Languages = ["es", "en"];
    private const string FallbackLanguage = "en";

    private readonly LauncherPaths _paths;
    private readonly GameOptions _game;
    private readonly ILogger<SettingsService> _logger;
    private readonly Lock _gate = new();
    /// <summary>
    /// The active language. It can differ from Current.Language when it came from the system
    /// culture or from ApplyUserLocale, and ChangeLanguage never saves it.
    /// </summary>
    private string _language;

    public SettingsService(LauncherPaths paths, IOptions<GameOptions> game, ILogger<SettingsService> logger)
    {
        _paths = paths;
        _game = game.Value;
        _logger = logger;
        Current = Load();
        // For example, with no stored language and system culture "es" this gives "es", while
        // culture "fr" gives the fallback "en".
        _language = NormalizeChosen(Current.Language)
            ?? NormalizeBuiltIn(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            ?? FallbackLanguage;
    }

    public event EventHandler LanguageChanged;

    public IReadOnlyList<string> SupportedLanguages => Languages;

    public LauncherSettings Current { get; }

    public string Language => _language;

    /// <summary>
    /// Expands environment variables in the configured default and makes the result absolute. This
    /// is recomputed on every read.
    /// </summary>
    public string DefaultInstallDirectory => Path.GetFullPath(ExpandPath(_game.DefaultInstallDir));

    public string InstallDirectory =>
        !string.IsNullOrWhiteSpace(Current.InstallDirectory)
            ? Path.GetFullPath(Current.InstallDirectory)
            : DefaultInstallDirectory;

    public void SetLanguage(string language)
    {
        // An unrecognised code falls back to English, and that fallback is stored instead of null.
        var normalized = NormalizeChosen(language) ?? FallbackLanguage;
        // The value is saved before the active language switches, so LanguageChanged subscribers
        // already see it in Current.Language.
        Update(current => current.Language = normalized);
        ChangeLanguage(normalized);
    }

    public void ApplyUserLocale(string locale)
    {
        // An explicitly stored choice always wins over the account locale. This path never writes
        // to disk.
        if (Current.Language is not null)
        {
            return;
        }

        var language = NormalizeBuiltIn(locale);
        if (language is not null)
        {
            ChangeLanguage(language);
        }
    }

    public void SaveGameSettings(string installDirectory, long? downloadNodeId)
    {
        // Blank input clears the custom directory, so InstallDirectory goes back to the default.
        // Other input is trimmed and made absolute before it is stored.
        var normalized = string.IsNullOrWhiteSpace(installDirectory)
            ? null
            : Path.GetFullPath(installDirectory.Trim());
        Update(current =>
        {
            current.InstallDirectory = normalized;
            current.DownloadNodeId = downloadNodeId;
        });
    }

    public void Update(Action<LauncherSettings> change)
    {
        // The lock makes each change and its file write run as one step, so two updates cannot
        // interleave on the same .tmp file.
        lock (_gate)
        {
            change(Current);
            Save();
        }
    }

    public void CompleteWelcome()
    {
        // Returns early when already set, so no file rewrite happens.
        if (Current.WelcomeCompleted)
        {
            return;
        }

        Update(current => current.WelcomeCompleted = true);
    }

    private void ChangeLanguage(string language)
    {
        // No event is raised when the code is unchanged, so repeated calls do not notify
        // subscribers.
        if (_language == language)
        {
            return;
        }

        _language = language;
        LanguageChanged?.Invoke(this, EventArgs.Empty);
    }

    private static string NormalizeChosen(string language)
    {
        if (string.IsNullOrWhiteSpace(language))
        {
            return null;
        }

        // The trimmed input is first checked as a remote pack code and kept as given. Only if that
        // check fails is it reduced to a built-in code.
        var value = language.Trim();
        // Un pack remoto tiene prioridad sobre los idiomas preinstalados.
        return LanguagePackService.IsValidCode(value) ? value : NormalizeBuiltIn(value);
    }

    /// Normaliza solo los idiomas preinstalados.
    private static string NormalizeBuiltIn(string language)
    {
        if (string.IsNullOrWhiteSpace(language))
        {
            return null;
        }

        // Keeps at most the first two characters, lowercased. "EN-us" becomes "en", while "e"
        // stays "e" and is rejected.
        var prefix = language.Trim()[..Math.Min(2, language.Trim().Length)].ToLowerInvariant();
        return Languages.Contains(prefix) ? prefix : null;
    }

    internal static string ExpandPath(string path)
    {
        // When LOCALAPPDATA is undefined, the placeholder is replaced with the .NET local
        // application data path, because ExpandEnvironmentVariables leaves unknown variables
        // unchanged.
        if (Environment.GetEnvironmentVariable("LOCALAPPDATA") is null)
        {
            path = path.Replace("%LOCALAPPDATA%", LauncherPaths.LocalApplicationData, StringComparison.OrdinalIgnoreCase);
        }

        return Environment.ExpandEnvironmentVariables(path);
    }

    private LauncherSettings Load()
    {
        try
        {
            if (File.Exists(_paths.SettingsFile))
            {
                using var stream = File.OpenRead(_paths.SettingsFile);
                // A file containing JSON null also gives fresh defaults, so Current is never null.
                return JsonSerializer.Deserialize(stream, SettingsJsonContext.Default.LauncherSettings)
                    ?? new LauncherSettings();
            }
        }
        catch (Exception exception) when (exception is JsonException or IOException or UnauthorizedAccessException)
        {
            LogLoadFailed(_logger, exception);
        }

        return new LauncherSettings();
    }

    private void Save()
    {
        try
        {
            // Creates the root on first save, because settings.json lives directly inside it.
            Directory.CreateDirectory(_paths.Root);
            var temporaryFile = _paths.SettingsFile + ".tmp";
            // The full JSON goes to the .tmp file first and is then moved over settings.json, so a
            // failed write leaves the previous file in place.
            File.WriteAllText(temporaryFile, JsonSerializer.Serialize(Current, SettingsJsonContext.Default.LauncherSettings));
            File.Move(temporaryFile, _paths.SettingsFile, overwrite: true);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            LogSaveFailed(_logger, exception);
        }
    }

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudieron leer los ajustes; se usan los valores por defecto")]
    private static partial void LogLoadFailed(ILogger logger, Exception exception);

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudieron guardar los ajustes")]
    private static partial void LogSaveFailed(ILogger logger, Exception exception);
}
