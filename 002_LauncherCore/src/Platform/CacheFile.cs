using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Platform;

/// E/S de la caché local en <c>%LOCALAPPDATA%\NorneTia\Launcher\cache</c>: el JSON mientras se
/// espera la respuesta remota y las entradas de hash de la fase de preparación.
internal static partial class CacheFile
{
    /// La caché corrupta o inaccesible se descarta y se reconstruye al volver a guardarla.
    public static async Task<T> ReadAsync<T>(
        string file,
        JsonTypeInfo<T> typeInfo,
        ILogger logger,
        CancellationToken cancellationToken)
        where T : class
    {
        // A missing file is a normal cache miss and is not logged.
        if (!File.Exists(file))
        {
            return null;
        }

        try
        {
            await using var stream = File.OpenRead(file);
            // Cancellation is not caught here, so it reaches the caller instead of looking like a
            // miss.
            return await JsonSerializer.DeserializeAsync(stream, typeInfo, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is JsonException or IOException or UnauthorizedAccessException)
        {
            LogCacheError(logger, file, exception);
            return null;
        }
    }

    /// Escritura temporal + Move atómico: una caché a medias nunca llega al arranque.
    public static async Task WriteAsync<T>(
        string file,
        T value,
        JsonTypeInfo<T> typeInfo,
        ILogger logger,
        CancellationToken cancellationToken)
    {
        try
        {
            // Callers may pass nested paths such as per-client manifests, so the folder is created
            // first.
            Directory.CreateDirectory(Path.GetDirectoryName(file)!);
            var temporaryFile = file + ".tmp";
            // The stream must be closed before the Move, or the temporary file would still be
            // locked.
            await using (var stream = File.Create(temporaryFile))
            {
                await JsonSerializer.SerializeAsync(stream, value, typeInfo, cancellationToken).ConfigureAwait(false);
            }

            File.Move(temporaryFile, file, overwrite: true);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            LogCacheError(logger, file, exception);
        }
    }

    [LoggerMessage(Level = LogLevel.Warning, Message = "Error en la caché local {File}")]
    private static partial void LogCacheError(ILogger logger, string file, Exception exception);
}
