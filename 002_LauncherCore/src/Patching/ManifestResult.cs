/*
 * Pairs a game manifest with a flag saying it came from cache.
 */
using Launcher.Core.Api;

namespace Launcher.Core.Patching;

public sealed record ManifestResult(GameManifestDto Manifest, bool IsFromCache);
