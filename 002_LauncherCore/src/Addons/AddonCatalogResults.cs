/*
 * Wraps addon highlights and single-addon data, each with an IsFromCache flag.
 */
using Launcher.Core.Api;

namespace Launcher.Core.Addons;

public sealed record AddonHighlightsResult(
    AddonHighlightsDto Highlights,
    bool IsFromCache
);

public sealed record AddonDetailResult(
    AddonDto Addon,
    bool IsFromCache
);
