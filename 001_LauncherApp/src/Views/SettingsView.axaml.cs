namespace Launcher.App.Views;

using Avalonia.Markup.Xaml;

public sealed class SettingsView : UserControl
{
    public SettingsView()
    {
        // Builds the control tree from the matching XAML file, so children exist only after this
        // call.
        AvaloniaXamlLoader.Load(this);
    }
}
