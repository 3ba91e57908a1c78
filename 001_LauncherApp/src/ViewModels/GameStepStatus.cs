/*
 * Marks a step as pending, current or done; Pending is the default value.
 */
namespace Launcher.App.ViewModels;

public enum GameStepStatus
{
    Pending,
    Current,
    Done
}
