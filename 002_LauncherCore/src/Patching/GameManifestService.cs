using System;
using System.Threading;
using System.Threading.Tasks;
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Patching;

/// <summary>
/// Manifest publicado del cliente: vivo si hay red, caché si no.
/// </summary>
public sealed class GameManifestService(
    ILauncherApiClient api,
    LauncherPaths paths,
    ILogger<GameManifestService> logger) : IGameManifestService
{
    /// <inheritdoc />
    public async Task<ManifestResult?> GetAsync(
        GameClientDto client,
        CancellationToken cancellationToken = default)
    {
        // The cache path is derived before the request so both the live write and the offline read
        // use the same file for this slug.
        var cacheFile = paths.ManifestCacheFileFor(client.Slug);

        try
        {
            // A fallback client asks for the default manifest with a null slug, yet its copy is
            // still cached under its own slug.
            var manifest = await api
                .GetGameManifestAsync(client.IsFallback ? null : client.Slug, cancellationToken)
                .ConfigureAwait(false);

            await CacheFile
                .WriteAsync(cacheFile, manifest, PatchCacheJsonContext.Default.GameManifestDto, logger, cancellationToken)
                .ConfigureAwait(false);
            return new ManifestResult(manifest, IsFromCache: false);
        }
        catch (ApiException e) when (e.Kind == ApiErrorKind.NotFound)
        {
            // El cliente no está publicado: no hay nada que descargar ni cacheado que valga.
            return null;
        }
        catch (ApiException e) when (e.Kind is ApiErrorKind.Network or ApiErrorKind.Server)
        {
            // Sin servidor sirve lo último que aprobó. Autentificación y validación lo corta
            // quien haya hecho la petición, que es quien puede remediarlo.
            var cached = await CacheFile
                .ReadAsync(cacheFile, PatchCacheJsonContext.Default.GameManifestDto, logger, cancellationToken)
                .ConfigureAwait(false);
            if (cached is null)
            {
                // With nothing cached the original network or server error propagates unchanged,
                // stack trace included.
                throw;
            }

            // IsFromCache tells the caller this manifest may be stale.
            return new ManifestResult(cached, IsFromCache: true);
        }
    }
}
