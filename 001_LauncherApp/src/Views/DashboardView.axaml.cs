using Avalonia.Controls;
using Avalonia.Markup.Xaml.XamlIl.Runtime;

namespace Launcher.App.Views;

public sealed partial class DashboardView : UserControl
{
    /// <summary>
    /// PopulateLayout builds the controls in code; the root provider of compiled XAML lets the
    /// section templates resolve their static resources from the application.
    /// </summary>
    public DashboardView() => PopulateLayout(XamlIlRuntimeHelpers.CreateRootServiceProviderV3(null), this);
}
