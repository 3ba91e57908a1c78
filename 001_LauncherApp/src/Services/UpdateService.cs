using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Velopack;
using Velopack.Sources;

namespace Launcher.App.Services;

/// <summary>
/// Auto-actualización basada en Velopack. Sin URL de actualizaciones
/// configurada no hace nada.
/// </summary>
public sealed partial class UpdateService : IUpdateService
{
    /// <summary>
    /// Holds the options accessor rather than a snapshot; the update URL is read on every call.
    /// </summary>
    private readonly IOptions<UpdateOptions> _options;
    private readonly ILogger<UpdateService> _logger;

    // Pendiente de aplicar (modo silencioso): se descarga sin reiniciar y se
    // aplica más tarde con ApplyPendingUpdateAndRestart.
    private (UpdateManager Manager, UpdateInfo Info)? _pending;

    public UpdateService(IOptions<UpdateOptions> options, ILogger<UpdateService> logger)
    {
        _options = options;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<bool> TryUpdateAndRestartAsync(
        CancellationToken cancellationToken = default)
    {
        // Without a configured URL there is nothing to check, so the call returns false before any
        // update manager is created.
        var url = _options.Value.Url;
        if (string.IsNullOrWhiteSpace(url))
        {
            return false;
        }

        try
        {
            var manager = new UpdateManager(url);
            if (!manager.IsInstalled)
            {
                return false; // ejecución desde el IDE, portable o sin instalar
            }

            // WaitAsync lets cancellation stop the wait, because the check itself takes no token.
            var update = await manager.CheckForUpdatesAsync()
                                      .WaitAsync(cancellationToken)
                                      .ConfigureAwait(false);
            if (update is null)
            {
                return false; // ya en la última versión
            }

            LogUpdating(_logger, update.TargetFullRelease.Version.ToString());
            await manager.DownloadUpdatesAsync(update, cancelToken: cancellationToken)
                         .ConfigureAwait(false);

            // Aplica la actualización y relanza el nuevo ejecutable.
            manager.ApplyUpdatesAndRestart(update);
            return true;
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            LogUpdateFailed(_logger, exception);
            return false; // una actualización fallida no impide jugar
        }
    }

    /// <inheritdoc />
    public async Task<string?> DownloadPendingUpdateAsync(
        CancellationToken cancellationToken = default)
    {
        var url = _options.Value.Url;
        if (string.IsNullOrWhiteSpace(url))
        {
            return null;
        }

        try
        {
            var manager = new UpdateManager(url);
            if (!manager.IsInstalled)
            {
                return null; // ejecución desde el IDE, portable o sin instalar
            }

            var update = await manager.CheckForUpdatesAsync()
                                      .WaitAsync(cancellationToken)
                                      .ConfigureAwait(false);
            if (update is null)
            {
                return null; // ya en la última versión
            }

            await manager.DownloadUpdatesAsync(update, cancelToken: cancellationToken)
                         .ConfigureAwait(false);

            // Deja la actualización lista para aplicarla más tarde.
            _pending = (manager, update);
            var version = update.TargetFullRelease.Version.ToString();
            LogDownloaded(_logger, version);
            return version;
        }
        catch (Exception exception) when (exception is not OperationCanceledException)
        {
            LogUpdateFailed(_logger, exception);
            return null;
        }
    }

    /// <inheritdoc />
    public void ApplyPendingUpdateAndRestart()
    {
        // Does nothing if no download has finished, or if every attempt returned null.
        if (_pending is { } pending)
        {
            pending.Manager.ApplyUpdatesAndRestart(pending.Info);
        }
    }

    [LoggerMessage(Level = LogLevel.Information,
                   Message = "Actualización del launcher {Version} descargada")]
    private static partial void LogDownloaded(ILogger logger, string version);

    [LoggerMessage(Level = LogLevel.Information,
                   Message = "Actualizando el launcher a {Version}")]
    private static partial void LogUpdating(ILogger logger, string version);

    [LoggerMessage(Level = LogLevel.Warning,
                   Message = "Falló la auto-actualización del launcher")]
    private static partial void LogUpdateFailed(ILogger logger, Exception exception);
}
