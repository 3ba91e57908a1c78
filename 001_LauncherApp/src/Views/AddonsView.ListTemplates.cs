/*
 * Builds in code the item panels and data templates the addons view uses for its lists: a
 * four-column grid, a horizontal row with 14-pixel gaps, a vertical stack, screenshot cards and
 * changelog entries. The templates make fresh controls whose content comes only from bindings to
 * each item's data context, so they keep no per-item state.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Launcher.App.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Launcher.App.Views;

public sealed partial class AddonsView : UserControl
{
    private static readonly FuncTemplate<Panel?> GridItemsPanel =
        new(() => new UniformGrid { Columns = 4 });

    private static readonly FuncTemplate<Panel?> RowItemsPanel =
        new(() => new StackPanel { Orientation = Orientation.Horizontal, Spacing = 14 });

    private static readonly FuncTemplate<Panel?> ListItemsPanel =
        new(() => new StackPanel { Spacing = 12 });

    /// <summary>
    /// This is an instance property because BuildScreenshotCard looks up resources from this view,
    /// and each read builds a new template object.
    /// </summary>
    private FuncDataTemplate<object> ScreenshotTemplate =>
        new((_, _) => BuildScreenshotCard());

    private static readonly FuncDataTemplate<object> ChangelogEntryTemplate =
        new((_, _) => BuildChangelogEntry());

    private Control BuildScreenshotCard()
    {
        // If "BorderBrush" is not found or is not a brush, the as-cast gives null and no border
        // line is drawn.
        var border = new Border
        {
            Height = 180,
            CornerRadius = new CornerRadius(12),
            ClipToBounds = true,
            BorderBrush = this.FindResource("BorderBrush") as IBrush,
            BorderThickness = new Thickness(1)
        };

        var image = new Image();
        border.Child = image;
        // An empty Binding binds to the data context itself, so each list item must be the image
        // source directly.
        image.Bind(Image.SourceProperty, new Binding());
        // Uniform keeps the aspect ratio inside the fixed 180-pixel height, leaving empty bands
        // when shapes differ.
        image.Stretch = Stretch.Uniform;

        return border;
    }

    private static Control BuildChangelogEntry()
    {
        // A header row holding the title and date sits above a wrapping description; all three
        // text bindings are property paths resolved by name at runtime.
        var root = new StackPanel { Spacing = 3 };

        var header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10 };
        root.Children.Add(header);

        var title = new TextBlock { FontWeight = FontWeight.Bold };
        header.Children.Add(title);
        title.Bind(TextBlock.TextProperty, new Binding("Title"));

        var date = new TextBlock();
        header.Children.Add(date);
        date.Classes.Add("subtle");
        date.FontSize = 12;
        date.Bind(TextBlock.TextProperty, new Binding("Date"));
        // Centres the smaller date text against the bold title.
        date.VerticalAlignment = VerticalAlignment.Center;

        var description = new TextBlock();
        root.Children.Add(description);
        description.Classes.Add("muted");
        description.FontSize = 13;
        description.TextWrapping = TextWrapping.Wrap;
        description.Bind(TextBlock.TextProperty, new Binding("Description"));

        return root;
    }
}
