using Avalonia.Controls;

namespace Launcher.App.Views;

public sealed partial class SettingsView : UserControl
{
    public SettingsView()
    {
        // Loads the paired XAML; bindings there expect a SettingsViewModel DataContext.
        InitializeComponent();
    }
}
