using Avalonia.Controls;
using Avalonia.Interactivity;
using Launcher.App.ViewModels;

namespace Launcher.App.Views;

/// <summary>
/// Home screen — hero card and patch notes.
/// </summary>
public sealed partial class DashboardView : UserControl
{
    public DashboardView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each news button's Tag is bound to its item view model, so the click runs that item's
    /// command; other senders are ignored.
    /// </summary>
    private void OnNewsItemClick(object? sender, RoutedEventArgs e)
    {
        if (sender is Button le_Button &&
            le_Button.Tag is LauncherNewsItemViewModel le_NewsItem)
        {
            le_NewsItem.OpenCommand.Execute(null);
        }
    }
}
