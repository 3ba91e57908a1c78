using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Launcher.App.Views;

public sealed partial class ProfileSummaryView : UserControl
{
    public ProfileSummaryView()
    {
        InitializeComponent();
    }
}
