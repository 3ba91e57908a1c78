/*
 * Immutable record pairing addon highlights with a language string; records compare by both
 * members.
 */
using Launcher.Core.Api;

namespace Launcher.Core.Addons;

internal sealed record CachedAddonHighlights(
    string Language,
    AddonHighlightsDto Highlights);
