/*
 * Plain data types for localization: a selectable language with its code, display name and
 * built-in flag, event arguments carrying updated language codes, and an internal wrapper for a
 * cached list of language records.
 */
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Localization;

public sealed record LanguageOption(string Code, string Name, bool IsBuiltIn);

public sealed class LanguagesUpdatedEventArgs : EventArgs
{
    public LanguagesUpdatedEventArgs(IReadOnlyCollection<string> codes)
    {
        Codes = codes;
    }

    public IReadOnlyCollection<string> Codes { get; }
}

internal sealed record CachedLanguageList(List<LanguageDto> Languages);
