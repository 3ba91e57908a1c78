/*
 * Groups a manifest's version, executable and file list into one immutable value.
 */
using System.Text.Json;
using Launcher.Core.Api;

namespace Launcher.Core.Patching;

public sealed record ManifestDocument(
    string Version,
    string Executable,
    IReadOnlyList<ManifestFileDto> Files);
