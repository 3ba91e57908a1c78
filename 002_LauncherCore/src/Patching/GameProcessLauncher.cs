using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Patching;

/// <summary>
/// Lanza el ejecutable con el directorio del cliente como directorio de trabajo. Un ejecutable
/// para Windows en un equipo que no es Windows se lanza con Wine.
/// </summary>
public sealed partial class GameProcessLauncher(ILogger<GameProcessLauncher> logger) : IGameProcessLauncher
{
    /// <summary>Resuelve el binario de Wine entre los del PATH. Es la costura de las pruebas, que sustituyen el PATH.</summary>
    internal Func<string, string?> FindExecutable { get; init; } = FindInPath;

    /// <summary>Cuánto hay que esperar a que Wine cierre solo para llamarlo un error.</summary>
    internal TimeSpan WineStartupWindow { get; init; } = TimeSpan.FromSeconds(5);

    private const string Wine = "wine";

    /// <inheritdoc />
    public async Task LaunchAsync(string installDirectory, string executable)
    {
        // An unresolvable path and a missing file end in the same LaunchFailed error as a failed
        // spawn.
        if (!ManifestPath.TryResolve(installDirectory, executable, out var fullPath) || !File.Exists(fullPath))
        {
            // Que no esté aquí se encapsula en vez de fallar crudo.
            throw new PatchException(PatchErrorKind.LaunchFailed, executable);
        }

        var startInfo = CreateStartInfo(installDirectory, fullPath, OperatingSystem.IsWindows(), FindExecutable);

        Process? process;
        try
        {
            process = Process.Start(startInfo);
        }
        catch (Exception e) when (e is Win32Exception or InvalidOperationException or IOException)
        {
            throw new PatchException(PatchErrorKind.LaunchFailed, executable, e);
        }

        using (process)
        {
            // Only a Wine launch changes FileName away from fullPath, so equality means a native
            // start, which is not watched after spawning.
            if (process is null || startInfo.FileName == fullPath)
            {
                return; // Nativo para este equipo: el juego corre.
            }

            LogWineStarted(logger, startInfo.FileName);
            // Wine exiting within this window is treated as a startup failure; still running after
            // it counts as the game running.
            using var window = new CancellationTokenSource(WineStartupWindow);
            try
            {
                await process.WaitForExitAsync(window.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return; // Wine sigue vivo pasado el margen: el juego corre.
            }

            // A zero exit inside the window is accepted as a normal quick exit and not reported.
            if (process.ExitCode != 0)
            {
                LogWineFailed(logger, process.ExitCode);
                throw new PatchException(PatchErrorKind.WineFailed, executable);
            }
        }
    }

    /// <summary>Lo que el ejecutable necesita saber para arrancar: nativo, o con Wine por delante.</summary>
    /// <param name="isWindows">Es para parametrizarlo en las pruebas.</param>
    /// <exception cref="PatchException">Sin Wine: le pedimos el único paso que falta, no un error crudo de spawn.</exception>
    internal static ProcessStartInfo CreateStartInfo(
        string installDirectory,
        string fullPath,
        bool isWindows,
        Func<string, string?> findExecutable)
    {
        var workingDirectory = Path.GetFullPath(installDirectory);
        // Only a .exe on a non-Windows host goes through Wine; any other file is started directly,
        // relying on its own execute permission.
        if (isWindows || !fullPath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
        {
            return new ProcessStartInfo(fullPath) { WorkingDirectory = workingDirectory, UseShellExecute = false };
        }

        // Missing Wine is reported by file name only, before any process is spawned.
        var wine = findExecutable(Wine) ?? throw new PatchException(PatchErrorKind.WineMissing, Path.GetFileName(fullPath));
        var startInfo = new ProcessStartInfo(wine)
        {
            WorkingDirectory = workingDirectory,
            UseShellExecute = false,
        };
        // The game path becomes Wine's single argument, so spaces in it need no quoting.
        startInfo.ArgumentList.Add(fullPath); // ArgumentList: la ruta no se re-trocea con comillas propias.
        return startInfo;
    }

    /// <summary>Busca el ejecutable en el <c>PATH</c>, que es donde lo deja la distro.</summary>
    internal static string? FindInPath(string name) => FindInPath(name, Environment.GetEnvironmentVariable("PATH"));

    /// <inheritdoc cref="FindInPath(string)" />
    internal static string? FindInPath(string name, string? pathVariable)
    {
        if (string.IsNullOrEmpty(pathVariable))
        {
            return null;
        }

        // Empty entries from doubled or trailing separators are dropped rather than read as the
        // current directory.
        foreach (var directory in pathVariable.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
        {
            // Un directorio relativo en el PATH depende de dónde se ejecute, y mirarlo sería
            // mirar la carpeta del juego. Lo que no está del todo, no está.
            if (!Path.IsPathFullyQualified(directory))
            {
                continue;
            }

            var candidate = Path.Combine(directory, name);
            // On Windows existence is enough; elsewhere a file without any execute bit is skipped
            // and the search continues with later directories.
            if (File.Exists(candidate) && (OperatingSystem.IsWindows() || IsExecutable(candidate)))
            {
                return candidate;
            }
        }

        return null;
    }

    /// <summary>En POSIX eso no lo dice la extensión: lo dice el bit de ejecución.</summary>
    [UnsupportedOSPlatform("windows")]
    private static bool IsExecutable(string file)
    {
        // Any one of user, group or other execute counts, without checking which of them applies
        // to the current user.
        return (File.GetUnixFileMode(file) &
            (UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute)) != 0;
    }

    [LoggerMessage(Level = LogLevel.Information, Message = "Iniciando el juego con {Wine}")]
    private static partial void LogWineStarted(ILogger logger, string wine);

    [LoggerMessage(Level = LogLevel.Warning, Message = "Wine terminó nada más arrancar con el código {ExitCode}")]
    private static partial void LogWineFailed(ILogger logger, int exitCode);
}
