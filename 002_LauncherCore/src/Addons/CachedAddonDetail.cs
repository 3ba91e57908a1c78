/*
 * Immutable record pairing an addon with a language string; records compare by both members.
 */
using Launcher.Core.Api;

namespace Launcher.Core.Addons;

internal sealed record CachedAddonDetail(string Language, AddonDto Addon);
