using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Launcher.App.Views;

public sealed partial class GameProgressView : UserControl
{
    public GameProgressView()
    {
        // Loads the compiled XAML; bindings expect the GameViewModel as data context.
        InitializeComponent();
    }
}
