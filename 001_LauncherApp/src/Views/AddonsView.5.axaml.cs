using Avalonia.Controls;

namespace Launcher.App.Views;

public sealed partial class AddonsView : UserControl
{
}
