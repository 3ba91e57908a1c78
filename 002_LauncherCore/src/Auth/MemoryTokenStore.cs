/*
 * Keeps at most one session in a field, so LoadAsync returns whatever the last SaveAsync stored
 * until ClearAsync resets it.
 */
namespace Launcher.Core.Auth;

/// <summary>
/// Pruebas y desarrollo. No toca el disco ni la red.
/// </summary>
public sealed class MemoryTokenStore : ITokenStore
{
    /// <summary>
    /// Null means no saved session; the value is lost when the instance goes away.
    /// </summary>
    private StoredSession? _session;

    public bool IsPersistent => false;

    public Task<StoredSession?> LoadAsync(CancellationToken cancellationToken = default) =>
        Task.FromResult(_session);

    public Task SaveAsync(StoredSession session, CancellationToken cancellationToken = default)
    {
        _session = session;
        return Task.CompletedTask;
    }

    public Task ClearAsync(CancellationToken cancellationToken = default)
    {
        _session = null;
        return Task.CompletedTask;
    }
}
