using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace Launcher.App.Views;

public sealed partial class MainView : UserControl
{
    private static Control BuildHeaderTemplate(IServiceProvider services)
    {
        // Title over a smaller source line; both bind by path to whatever DataContext the item
        // gets, so PlayButtonText and SourceLabel must exist on it.
        var panel = new StackPanel();
        panel.Spacing = 1;

        var title = new TextBlock();
        panel.Children.Add(title);
        title.Bind(TextBlock.TextProperty, new Binding("PlayButtonText"));
        title.FontWeight = FontWeight.SemiBold;
        title.TextTrimming = TextTrimming.CharacterEllipsis;

        var source = new TextBlock();
        panel.Children.Add(source);
        source.Classes.Add("subtle");
        source.FontSize = 11;
        source.Bind(TextBlock.TextProperty, new Binding("SourceLabel"));
        // Ellipsis only takes effect when the parent limits width; a vertical StackPanel passes
        // its own width down, so the host must constrain it.
        source.TextTrimming = TextTrimming.CharacterEllipsis;

        return panel;
    }

    private static Control BuildPublicSourceTemplate(IServiceProvider services)
    {
        var panel = new StackPanel();
        // A horizontal StackPanel gives children unlimited width, so the label's ellipsis never
        // triggers here unless the panel itself is width-limited.
        panel.Orientation = Orientation.Horizontal;
        panel.Spacing = 8;

        var icon = new PathIcon();
        panel.Children.Add(icon);
        // Dynamic resources follow theme changes at runtime; a missing key leaves the icon empty
        // rather than throwing.
        icon.Bind(PathIcon.DataProperty, new DynamicResourceExtension("IconPublic"));
        icon.Width = 14;
        icon.Height = 14;
        icon.Bind(PathIcon.ForegroundProperty, new DynamicResourceExtension("SubtleTextBrush"));

        var label = new TextBlock();
        panel.Children.Add(label);
        label.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
        label.FontWeight = FontWeight.SemiBold;
        label.VerticalAlignment = VerticalAlignment.Center;
        label.TextTrimming = TextTrimming.CharacterEllipsis;

        return panel;
    }
}
