/*
 * Avalonia user-control code-behind whose constructor only loads the control's markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Launcher.App.Views;

public sealed partial class WelcomeView : UserControl
{
    public WelcomeView() => InitializeComponent();
}
