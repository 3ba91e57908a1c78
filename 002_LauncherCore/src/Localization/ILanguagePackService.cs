/*
 * Lists available languages and fetches a language code's string overrides as a read-only
 * dictionary. It also refreshes and raises LanguagesUpdated.
 */
namespace Launcher.Core.Localization;

public interface ILanguagePackService
{
    Task<IReadOnlyList<LanguageOption>> GetAvailableAsync(CancellationToken cancellationToken = default);

    Task<IReadOnlyDictionary<string, string>> GetOverridesAsync(string code, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<string>> RefreshAsync(CancellationToken cancellationToken = default);

    event EventHandler<LanguagesUpdatedEventArgs>? LanguagesUpdated;
}
