using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;

namespace Launcher.App.Views;

/// <summary>
/// Vue tableau de bord / actualité du launcher NorneTia.
/// </summary>
public sealed partial class DashboardView : UserControl
{
    /// <summary>
    /// The sections stack one under another at the full width; the events section spreads its own
    /// cards over two columns.
    /// </summary>
    private static Panel CreateSectionsPanel() => new StackPanel { Spacing = 28 };

    /// <summary>
    /// A moderator's free-form section: its heading, then the image, the text and the button that
    /// opens its link, each shown only when present.
    /// </summary>
    private static Control CreateCustomSection()
    {
        var section = new StackPanel { Spacing = 10 };

        var header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10 };
        header.Bind(Visual.IsVisibleProperty, new Binding("HasTitle"));
        var mark = new Border();
        mark.Classes.Add("sectionMark");
        header.Children.Add(mark);
        var title = new TextBlock();
        title.Classes.Add("h2");
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        header.Children.Add(title);
        section.Children.Add(header);

        var subtitle = new TextBlock { FontSize = 13, Margin = new Thickness(14, 0, 0, 0) };
        subtitle.Classes.Add("muted");
        subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle"));
        subtitle.Bind(Visual.IsVisibleProperty, new Binding("HasSubtitle"));
        section.Children.Add(subtitle);

        var image = new Image { MaxHeight = 220, Stretch = Stretch.Uniform, HorizontalAlignment = HorizontalAlignment.Left };
        image.Bind(Image.SourceProperty, new Binding("Image"));
        image.Bind(Visual.IsVisibleProperty, new Binding("HasImage"));
        section.Children.Add(image);

        var body = new TextBlock { TextWrapping = TextWrapping.Wrap };
        body.Bind(TextBlock.TextProperty, new Binding("Body"));
        body.Bind(Visual.IsVisibleProperty, new Binding("HasBody"));
        section.Children.Add(body);

        var open = new Button { HorizontalAlignment = HorizontalAlignment.Left };
        open.Classes.Add("primary");
        open.Bind(ContentControl.ContentProperty, new Binding("ButtonLabel"));
        open.Bind(Button.CommandProperty, new Binding("OpenCommand"));
        open.Bind(Visual.IsVisibleProperty, new Binding("HasLink"));
        section.Children.Add(open);

        return section;
    }
}
