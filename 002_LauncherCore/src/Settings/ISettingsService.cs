/*
 * Settings contract that also serves as the API's language provider. It exposes current settings
 * and install folders and raises LanguageChanged. Arbitrary edits go through Update with a change
 * delegate.
 */
using Launcher.Core.Api;

namespace Launcher.Core.Settings;

public interface ISettingsService : ILanguageProvider
{
    IReadOnlyList<string> SupportedLanguages { get; }

    LauncherSettings Current { get; }

    string InstallDirectory { get; }

    string DefaultInstallDirectory { get; }

    event EventHandler? LanguageChanged;

    void SetLanguage(string language);

    void ApplyUserLocale(string? locale);

    void SaveGameSettings(string installDirectory, long? downloadNodeId);

    void CompleteWelcome();

    void Update(Action<LauncherSettings> change);
}
