using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Launcher.App.Views;

/// <summary>
/// Vue tableau de bord / actualité du launcher NorneTia.
/// </summary>
public sealed partial class DashboardView : UserControl
{
    /// <summary>
    /// Initialise la vue.
    /// </summary>
    public DashboardView()
    {
        // Loads the markup, whose compiled bindings expect a NewsSectionViewModel as the
        // DataContext.
        InitializeComponent();
    }
}
