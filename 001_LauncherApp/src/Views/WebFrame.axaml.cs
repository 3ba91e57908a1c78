/*
 * Loads its paired XAML at construction and has no other logic.
 */
namespace Launcher.App.Views;

using Avalonia.Controls;
using Avalonia.Markup.Xaml;

public sealed class WebFrame : UserControl
{
    public WebFrame()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
