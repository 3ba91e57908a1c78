using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Launcher.Core.News;

/// <summary>
/// Caché de imágenes <b>del CMS</b> (la miniatura del card).
///
/// Las URLs pasan por <see cref="SafeUrl.TryParseWebUrl"/> antes de tocar la red; una URL inválida devuelve <c>null</c>.
///
/// <para><b>Qué cachea.</b> Solo bytes de respuestas <c>image/*</c> (sin SVG) y con tope de tamaño. El nombre del fichero es el
/// SHA-256 de la URL: determinista → la presencia del fichero ES la caché.</para>
///
/// <para><b>Offline.</b> Si el fichero está, se sirve sin volver a descargarlo; solo <see cref="Cleanup"/> lo borra.</para>
/// </summary>
public sealed partial class ImageCache : IImageCache
{
    /// <summary>Nombre del cliente HTTP de imágenes.</summary>
    public const string HttpClientName = "images";

    /// <summary>Tope de cuerpo por imagen (card de noticia ~KB; 10 MB es holgado y cierra el abuso OOM).</summary>
    internal const long MaxImageBytes = 10L * 1024 * 1024;

    private readonly HttpClient _httpClient;
    private readonly LauncherPaths _paths;
    private readonly IOptions<ApiOptions> _apiOptions;
    private readonly TimeProvider _timeProvider;
    private readonly ILogger<ImageCache> _logger;

    public ImageCache(
        HttpClient httpClient,
        LauncherPaths paths,
        IOptions<ApiOptions> apiOptions,
        TimeProvider timeProvider,
        ILogger<ImageCache> logger)
    {
        _httpClient = httpClient;
        _paths = paths;
        _apiOptions = apiOptions;
        _timeProvider = timeProvider;
        _logger = logger;
    }

    // La cancelación del llamador se propaga; los fallos de red o disco devuelven null.
    public async Task<byte[]?> GetAsync(string url, CancellationToken cancellationToken = default)
    {
        // Reject before building a path or touching the network; the invalid URL simply yields no
        // image.
        if (!SafeUrl.TryParseWebUrl(url, _apiOptions.Value.AllowInsecureHttp, out var uri))
        {
            return null;
        }

        var file = Path.Combine(_paths.ImageCacheDirectory, FileNameFor(uri));
        try
        {
            if (File.Exists(file))
            {
                // Refrescar la fecha marca el uso para Cleanup.
                File.SetLastWriteTimeUtc(file, _timeProvider.GetUtcNow().UtcDateTime);
                return await File.ReadAllBytesAsync(file, cancellationToken).ConfigureAwait(false);
            }

            var data = await DownloadAsync(uri, cancellationToken).ConfigureAwait(false);
            if (data is null)
            {
                return null;
            }

            Directory.CreateDirectory(_paths.ImageCacheDirectory);

            // Misma disciplina que el resto de cachés: escribir a un temporal y mover.
            var temporary = $"{file}.{Guid.NewGuid():N}.tmp";
            await File.WriteAllBytesAsync(temporary, data, cancellationToken).ConfigureAwait(false);
            // The move replaces the file in one step, so a reader never sees a half-written image;
            // overwrite covers two concurrent downloads of the same URL.
            File.Move(temporary, file, overwrite: true);
            return data;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or HttpRequestException or TaskCanceledException)
        {
            // Errores HTTP, de disco y el timeout son recuperables: la miniatura cae al icono por defecto.
            // La cancelación del llamador sigue propagándose.
            if (cancellationToken.IsCancellationRequested)
            {
                throw;
            }

            // Only the path is logged, so the query string of the URL stays out of the log.
            LogImageFailed(_logger, uri.AbsolutePath, ex);
            return null;
        }
    }

    /// <summary>Borra lo que lleva más de <paramref name="maxAge"/> sin uso y los temporales huérfanos. Es el único sitio que
    /// borra de esta caché.</summary>
    public void Cleanup(TimeSpan maxAge)
    {
        if (!Directory.Exists(_paths.ImageCacheDirectory))
        {
            return;
        }

        // With maxAge of seven days, a file last used eight days ago is older than the cutoff and
        // is removed.
        var cutoff = _timeProvider.GetUtcNow().UtcDateTime - maxAge;
        foreach (var file in Directory.EnumerateFiles(_paths.ImageCacheDirectory))
        {
            try
            {
                // Any .tmp file is deleted whatever its age, so Cleanup must not run while
                // GetAsync may be writing one.
                if (File.GetLastWriteTimeUtc(file) < cutoff || file.EndsWith(".tmp", StringComparison.Ordinal))
                {
                    File.Delete(file);
                }
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                LogImageFailed(_logger, file, ex);
            }
        }
    }

    // Único sitio que toca la red en esta caché.
    private async Task<byte[]?> DownloadAsync(Uri uri, CancellationToken cancellationToken)
    {
        // ResponseHeadersRead lets the headers be checked before any body is read.
        using var response = await _httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
            .ConfigureAwait(false);
        var mediaType = response.Content.Headers.ContentType?.MediaType;
        // Anything that fails here is never written to disk, so a bad or oversized response cannot
        // poison the cache. A missing Content-Length makes the last comparison false and leaves
        // the limit to the read loop.
        if (!response.IsSuccessStatusCode
            || mediaType is null
            || !mediaType.StartsWith("image/", StringComparison.OrdinalIgnoreCase)
            || mediaType.Contains("svg", StringComparison.OrdinalIgnoreCase)
            || response.Content.Headers.ContentLength > MaxImageBytes)
        {
            return null;
        }

        // Doble comprobación mientras se lee: Content-Length puede faltar o no ser fiable.
        await using var stream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        using var buffer = new MemoryStream();
        // A reusable 80 KB chunk, so the size limit is checked every read instead of after
        // buffering the whole body.
        var chunk = new byte[81_920];
        int read;
        while ((read = await stream.ReadAsync(chunk, cancellationToken).ConfigureAwait(false)) > 0)
        {
            // The check runs before the write, so the buffer never goes past MaxImageBytes; a body
            // of exactly 10 MB (10,485,760 bytes) is still accepted.
            if (buffer.Length + read > MaxImageBytes)
            {
                return null;
            }

            buffer.Write(chunk, 0, read);
        }

        return buffer.ToArray();
    }

    /// <summary>SHA-256 de la URL: 64 hexadecimales en minúsculas. Nunca la URL en crudo (puede llevar <c>?</c>, <c>&amp;</c> o
    /// caracteres ilegales en un nombre de fichero).</summary>
    internal static string FileNameFor(Uri uri)
    {
        // AbsoluteUri is normalized by Uri, so the same image always maps to the same 64-character
        // name and the file name alone finds the entry.
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(uri.AbsoluteUri));
        return Convert.ToHexStringLower(hash);
    }

    [LoggerMessage(
        Level = LogLevel.Debug,
        Message = "No se pudo obtener la imagen {Path}")]
    private static partial void LogImageFailed(ILogger logger, string path, Exception exception);
}
