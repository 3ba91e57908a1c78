using System.ComponentModel;
using System.Diagnostics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Launcher.Core.Api;
using Launcher.Core.Platform;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Launcher.App.Services;

/// <summary>
/// Abre recursos externos (URLs y carpetas) y vigila que las URLs sean válidas:
/// <list type="bullet">
/// <item><see cref="OpenTrustedAsync"/>: solo los hosts del API o de la web.</item>
/// <item><see cref="OpenExternalAsync"/>: donaciones y otros enlaces externos legítimos.</item>
/// </list>
/// </summary>
public sealed partial class UrlOpener : IUrlOpener
{
    private readonly IOptions<ApiOptions> _apiOptions;
    private readonly ILogger<UrlOpener> _logger;
    /// <summary>
    /// Built once in the constructor from the API and web base URLs. Later option changes do not
    /// alter the allowed hosts.
    /// </summary>
    private readonly string[] _allowedHosts;

    public UrlOpener(
        IOptions<ApiOptions> apiOptions,
        IOptions<WebOptions> webOptions,
        ILogger<UrlOpener> logger)
    {
        _apiOptions = apiOptions;
        _logger = logger;
        _allowedHosts = [apiOptions.Value.BaseUrl.Host, webOptions.Value.BaseUrl.Host];
    }

    /// <inheritdoc />
    public async Task OpenTrustedAsync(string url)
    {
        // Only hosts in _allowedHosts pass. Plain http is accepted only when AllowInsecureHttp is
        // set.
        if (!SafeUrl.TryParseTrustedWebUrl(url, _allowedHosts,
            _apiOptions.Value.AllowInsecureHttp, out var uri))
        {
            LogRejected(_logger, url);
            return;
        }

        // ConfigureAwait(true) keeps the continuation on the UI context, which the Avalonia window
        // calls need.
        await LaunchUriAsync(uri).ConfigureAwait(true);
    }

    /// <inheritdoc />
    public async Task OpenExternalAsync(string url)
    {
        // Any host is accepted here; only the web URL format and the scheme rule are checked.
        if (!SafeUrl.TryParseWebUrl(url, _apiOptions.Value.AllowInsecureHttp, out var uri))
        {
            LogRejected(_logger, url);
            return;
        }

        await LaunchUriAsync(uri).ConfigureAwait(true);
    }

    /// <inheritdoc />
    public async Task OpenFolderAsync(string path)
    {
        // Created first so the open never targets a missing folder. This throws if the path is
        // invalid or cannot be created.
        Directory.CreateDirectory(path);

        // Linux skips the window and storage provider and opens the folder with xdg-open instead.
        if (OperatingSystem.IsLinux())
        {
            // En Linux la carpeta se abre con xdg-open.
            XdgOpen(Path.GetFullPath(path));
            return;
        }

        // Without a classic desktop lifetime or a main window, nothing is opened and no error is
        // reported.
        var window = MainWindow();
        if (window is not null)
        {
            var folder = await window.StorageProvider
                .TryGetFolderFromPathAsync(new Uri(Path.GetFullPath(path)))
                .ConfigureAwait(true);
            if (folder is not null)
            {
                await window.Launcher.LaunchFileAsync(folder).ConfigureAwait(true);
            }
        }
    }

    /// <summary>Argumentos compartidos del lanzamiento de xdg-open (tests).</summary>
    internal static ProcessStartInfo XdgOpenStartInfo(string target) => new("xdg-open")
    {
        ArgumentList = { target },
        UseShellExecute = false
    };

    private async Task LaunchUriAsync(Uri uri)
    {
        if (OperatingSystem.IsLinux())
        {
            // Ver OpenFolderAsync: en Linux también se usa xdg-open.
            XdgOpen(uri.AbsoluteUri);
            return;
        }

        var window = MainWindow();
        if (window is not null)
        {
            await window.Launcher.LaunchUriAsync(uri).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Lanza xdg-open sin esperar a que termine. Solo se registra el fallo si
    /// el proceso no se puede arrancar.
    /// </summary>
    private void XdgOpen(string target)
    {
        try
        {
            // The Process handle is disposed right away. This does not wait for xdg-open or end
            // it.
            using var process = Process.Start(XdgOpenStartInfo(target));
        }
        catch (Exception exception) when (
            exception is Win32Exception or InvalidOperationException)
        {
            LogOpenFailed(_logger, exception);
        }
    }

    private static Window? MainWindow() =>
        (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)
        ?.MainWindow;

    [LoggerMessage(Level = LogLevel.Warning,
                   Message = "URL rechazada por no ser de confianza: {Url}")]
    private static partial void LogRejected(ILogger logger, string url);

    [LoggerMessage(Level = LogLevel.Warning,
                   Message = "No se pudo ejecutar xdg-open")]
    private static partial void LogOpenFailed(ILogger logger, Exception exception);
}
