using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Auth;

/// <summary>
/// Guarda el token con <c>DataProtectionScope.CurrentUser</c>. Es recuperable: si el fichero se
/// corrompe, se borra y se vuelve a pedir login, sin dejar al usuario atascado.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed partial class DpapiTokenStore : ITokenStore
{
    // La entropía no es un secreto, pero ata los datos protegidos a esta aplicación.
    private static readonly byte[] Entropy = "NorneTia.Launcher.Session.v1"u8.ToArray();

    private readonly LauncherPaths _paths;
    private readonly ILogger<DpapiTokenStore> _logger;

    public DpapiTokenStore(LauncherPaths paths, ILogger<DpapiTokenStore> logger)
    {
        _paths = paths;
        _logger = logger;
    }

    public bool IsPersistent => true;

    public async Task<StoredSession?> LoadAsync(CancellationToken cancellationToken = default)
    {
        if (!File.Exists(_paths.SessionFile))
        {
            return null;
        }

        try
        {
            var bytes = await File.ReadAllBytesAsync(_paths.SessionFile, cancellationToken)
                .ConfigureAwait(false);
            // Only the same Windows user with the same entropy can decrypt; anything else throws
            // CryptographicException.
            var plain = ProtectedData.Unprotect(bytes, Entropy, DataProtectionScope.CurrentUser);
            return StoredSessionFormat.Parse(Encoding.UTF8.GetString(plain));
        }
        catch (Exception ex) when (ex is CryptographicException or IOException or UnauthorizedAccessException)
        {
            // Fichero corrupto o protegido para otro usuario/máquina: se descarta y se pide sesión.
            LogUnreadable(_logger, ex);
            // Deleting the unreadable file stops the same failure repeating on every start.
            await ClearAsync(cancellationToken).ConfigureAwait(false);
            return null;
        }
    }

    public async Task SaveAsync(StoredSession session, CancellationToken cancellationToken = default)
    {
        // The session file lives directly under Root, which may not exist yet on first login.
        Directory.CreateDirectory(_paths.Root);

        var plain = Encoding.UTF8.GetBytes(StoredSessionFormat.Serialize(session));
        var protectedBytes = ProtectedData.Protect(plain, Entropy, DataProtectionScope.CurrentUser);
        // Clears the plaintext token bytes once they are encrypted, so that buffer does not keep
        // it in memory.
        CryptographicOperations.ZeroMemory(plain);

        // Fichero temporal → renombrado atómico.
        var temporaryFile = _paths.SessionFile + ".tmp";
        await File.WriteAllBytesAsync(temporaryFile, protectedBytes, cancellationToken)
            .ConfigureAwait(false);
        // Unlike the home cache, write errors here are not caught and reach the caller of
        // SaveAsync.
        File.Move(temporaryFile, _paths.SessionFile, overwrite: true);
    }

    public Task ClearAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // File.Delete does not throw when the file is missing, so clearing with no saved
            // session is allowed.
            File.Delete(_paths.SessionFile);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            // Si no se puede borrar, se sobrescribirá en el próximo guardado.
            LogDeleteFailed(_logger, ex);
        }

        return Task.CompletedTask;
    }

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo leer la sesión guardada; se descarta")]
    private static partial void LogUnreadable(ILogger logger, Exception exception);

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo borrar la sesión guardada")]
    private static partial void LogDeleteFailed(ILogger logger, Exception exception);
}
