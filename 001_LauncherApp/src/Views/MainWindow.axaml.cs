/*
 * Main Avalonia window whose layout is defined in its paired markup.
 */
using Avalonia.Controls;

namespace Launcher.App.Views;

public sealed partial class MainWindow : Window
{
    public MainWindow()
    {
        // Builds the window's controls from that markup.
        InitializeComponent();
    }
}
