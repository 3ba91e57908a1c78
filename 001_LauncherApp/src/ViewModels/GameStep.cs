/*
 * Names one game step and derives whether its status is done or current.
 */
namespace Launcher.App.ViewModels;

public sealed record GameStep(string Title, GameStepStatus Status)
{
    public bool IsDone => Status == GameStepStatus.Done;

    public bool IsCurrent => Status == GameStepStatus.Current;
}
