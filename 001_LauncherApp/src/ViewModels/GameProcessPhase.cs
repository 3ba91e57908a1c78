/*
 * Lists the phases of a game process, with None as the default value.
 */
namespace Launcher.App.ViewModels;

public enum GameProcessPhase
{
    None,
    Verifying,
    Downloading,
    Checking,
    Done
}
