/*
 * Lists the states of a game; Unavailable comes first and so is the default value.
 */
namespace Launcher.App.ViewModels;

public enum GameState
{
    Unavailable,
    Checking,
    NotInstalled,
    NeedsUpdate,
    Downloading,
    Ready,
    Error
}
