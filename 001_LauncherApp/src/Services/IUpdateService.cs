namespace Launcher.App.Services;

/// <summary>
/// Self-update через Velopack: качает обновление, перезапускает сам лаунчер.
/// </summary>
public interface IUpdateService
{
    /// <summary>
    /// Cancellation is optional; callers may omit the token.
    /// </summary>
    Task<bool> TryUpdateAndRestartAsync(CancellationToken cancellationToken = default);
    /// <summary>
    /// Returns a nullable string, so callers must handle null as a possible outcome.
    /// </summary>
    Task<string?> DownloadPendingUpdateAsync(CancellationToken cancellationToken = default);
    void ApplyPendingUpdateAndRestart();
}
