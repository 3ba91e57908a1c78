using System.CodeDom.Compiler;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Launcher.App.Views;

public sealed class ProfileSummaryView : UserControl
{
    public ProfileSummaryView()
    {
        InitializeComponent(true);
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.22.0")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml=true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
    }
}
