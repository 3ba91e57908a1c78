using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Launcher.App.Views;

public sealed partial class AddonsView : UserControl
{
    /// <summary>
    /// Layout is loaded from the paired AXAML markup at construction.
    /// </summary>
    public AddonsView()
    {
        // Must run first; named controls are unset until it returns.
        InitializeComponent();
    }
}
