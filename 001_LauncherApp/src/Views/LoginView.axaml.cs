/*
 * Code-behind for the login view; its constructor loads the view's markup.
 */
using Avalonia.Controls;

namespace Launcher.App.Views;

public sealed partial class LoginView : UserControl
{
    public LoginView() => InitializeComponent();
}
