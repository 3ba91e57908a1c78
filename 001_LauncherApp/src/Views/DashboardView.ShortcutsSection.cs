/*
 * Builds the dashboard's shortcuts section in code: an optional heading bound to HasTitle and
 * Title, then the shortcut tiles from Items laid out in a five-column uniform grid.
 * BuildShortcutTile makes each tile, a button whose DataContext is one ShortcutViewModel. The tile
 * runs that item's OpenCommand and shows its Icon, its Label, an optional Description, and an
 * open-in-new mark when IsExternal is true.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Launcher.App.ViewModels;

namespace Launcher.App.Views;

public sealed partial class DashboardView : UserControl
{
    private static Control BuildShortcutsSection()
    {
        var section = new StackPanel { Spacing = 14 };

        var header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10 };
        // Hides the whole header, mark included, when the section has no title.
        header.Bind(Visual.IsVisibleProperty, new Binding("HasTitle"));

        var sectionMark = new Border();
        sectionMark.Classes.Add("sectionMark");
        header.Children.Add(sectionMark);

        var headerTitle = new TextBlock();
        headerTitle.Classes.Add("h2");
        headerTitle.Bind(TextBlock.TextProperty, new Binding("Title"));
        header.Children.Add(headerTitle);

        section.Children.Add(header);

        // The -14 right and bottom margin cancels the 14 outer margin on each tile, so gaps fall
        // only between tiles and the outer tiles line up with the header. Columns are fixed at
        // five, so for example 7 shortcuts give 2 rows, with 2 tiles in the second.
        var shortcuts = new ItemsControl
        {
            Margin = new Thickness(0, 0, -14, -14),
            ItemsPanel = new FuncTemplate<Panel?>(() => new UniformGrid { Columns = 5 }),
            ItemTemplate = new FuncDataTemplate<ShortcutViewModel>((_, _) => BuildShortcutTile())
        };
        shortcuts.Bind(ItemsControl.ItemsSourceProperty, new Binding("Items"));
        section.Children.Add(shortcuts);

        return section;
    }

    private static Control BuildShortcutTile()
    {
        // Stretch makes the tile fill its uniform grid cell, so every tile in a row has the same
        // height.
        var tile = new Button
        {
            Margin = new Thickness(0, 0, 14, 14),
            VerticalAlignment = VerticalAlignment.Stretch
        };
        tile.Classes.Add("tile");
        // The command is bound on each item itself, not on the section's view model, so every
        // shortcut opens its own target.
        tile.Bind(Button.CommandProperty, new Binding("OpenCommand"));

        var content = new StackPanel { Spacing = 10 };

        // The star column lets the external mark sit at the far right however wide the tile is.
        var iconRow = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*") };

        var iconBubble = new Border();
        iconBubble.Classes.Add("iconBubble");
        var icon = new PathIcon();
        icon.Bind(PathIcon.DataProperty, new Binding("Icon"));
        iconBubble.Child = icon;
        iconRow.Children.Add(iconBubble);

        var openIcon = new PathIcon
        {
            Width = 14,
            Height = 14,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top
        };
        Grid.SetColumn(openIcon, 1);
        // Dynamic resources re-resolve when the theme changes.
        openIcon.Bind(PathIcon.DataProperty, new DynamicResourceExtension("IconOpenInNew"));
        openIcon.Bind(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("SubtleTextBrush"));
        openIcon.Bind(Visual.IsVisibleProperty, new Binding("IsExternal"));
        iconRow.Children.Add(openIcon);

        content.Children.Add(iconRow);

        var title = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            FontSize = 14,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        title.Classes.Add("cardTitle");
        title.Bind(TextBlock.TextProperty, new Binding("Label"));
        content.Children.Add(title);

        // Wrapping with MaxLines 2 keeps a long description to two lines, ending in an ellipsis.
        var description = new TextBlock
        {
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap,
            MaxLines = 2,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        description.Classes.Add("subtle");
        description.Bind(TextBlock.TextProperty, new Binding("Description"));
        // When HasDescription is false the text is hidden, so it takes no space in the stack.
        description.Bind(Visual.IsVisibleProperty, new Binding("HasDescription"));
        content.Children.Add(description);

        tile.Content = content;
        return tile;
    }
}
