/*
 * Avalonia user control whose content is defined in its paired markup file.
 */
using Avalonia.Controls;

namespace Launcher.App.Views;

public sealed partial class ProfileView : UserControl
{
    /// <summary>
    /// Loads the markup-defined layout; without this call the view stays empty.
    /// </summary>
    public ProfileView() => InitializeComponent();
}
