using Avalonia.Controls; 

namespace Launcher.App.Views; 

public sealed partial class DashboardView : UserControl 
{ 
    /// <summary>
    /// InitializeComponent loads the paired XAML markup; controls exist only after it runs.
    /// </summary>
    public DashboardView() => InitializeComponent(); 
} 
