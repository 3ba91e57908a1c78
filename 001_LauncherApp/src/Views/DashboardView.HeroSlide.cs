/*
 * Builds in code the visual for each slide of a news carousel: a clickable card whose command
 * comes from the carousel's data context and whose parameter is the slide item. Inside, a grid
 * stacks a fallback background, an optional bound image, three brush overlays and a bottom-aligned
 * block of badges, title, excerpt and date. HeroSlideTemplate hands each item a new tree from
 * BuildHeroSlide, and brushes are looked up by resource key through FindBrush.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;

namespace Launcher.App.Views;

public sealed partial class DashboardView : UserControl
{
    /// <summary>
    /// Each read of this property creates a new template. Its builder ignores the item it is given
    /// and relies on bindings resolving against the inherited DataContext.
    /// </summary>
    public IDataTemplate HeroSlideTemplate => new FuncDataTemplate<object>((_, _) => BuildHeroSlide());

    private Control BuildHeroSlide()
    {
        var card = new Button
        {
            Padding = new Thickness(0),
            VerticalAlignment = VerticalAlignment.Stretch,
        };
        card.Classes.Add("newsCard");
        // The button's own DataContext is the slide item, so the command is looked up on the
        // DataContext of the nearest Carousel ancestor instead.
        card.Bind(Button.CommandProperty, new Binding("DataContext.OpenCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(Carousel) },
        });
        // An empty-path binding passes the slide item itself as the command parameter.
        card.Bind(Button.CommandParameterProperty, new Binding());

        var layers = new Grid();
        // Grid children in the same cell paint in the order they are added. This border shows
        // through wherever the image is hidden.
        layers.Children.Add(new Border { Background = FindBrush("HeroFallbackBrush") });

        var image = new Image { Stretch = Stretch.UniformToFill };
        image.Bind(Image.SourceProperty, new Binding("Image"));
        // When HasImage is false the image collapses and the fallback brush stays visible.
        image.Bind(Visual.IsVisibleProperty, new Binding("HasImage"));
        layers.Children.Add(image);

        // These overlays come after the image so they tint it; moving them earlier would put them
        // underneath.
        layers.Children.Add(new Border { Background = FindBrush("HeroGlowPurpleBrush") });
        layers.Children.Add(new Border { Background = FindBrush("HeroGlowSkyBrush") });
        layers.Children.Add(new Border { Background = FindBrush("HeroShadeBrush") });

        var content = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Bottom,
            Margin = new Thickness(36, 0, 36, 30),
            Spacing = 10,
        };

        var badges = new ItemsControl();
        badges.Classes.Add("badges");
        badges.Bind(ItemsControl.ItemsSourceProperty, new Binding("Badges"));
        content.Children.Add(badges);

        var title = new TextBlock
        {
            FontSize = 32,
            FontWeight = FontWeight.Bold,
            TextWrapping = TextWrapping.Wrap,
            MaxLines = 2,
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        title.Classes.Add("cardTitle");
        content.Children.Add(title);

        var summary = new TextBlock
        {
            Foreground = FindBrush("Slate300Brush"),
            FontSize = 15,
            TextWrapping = TextWrapping.Wrap,
            MaxLines = 2,
            TextTrimming = TextTrimming.CharacterEllipsis,
            MaxWidth = 680,
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        summary.Bind(TextBlock.TextProperty, new Binding("Excerpt"));
        content.Children.Add(summary);

        var dateRow = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
        };
        dateRow.Children.Add(new PathIcon
        {
            Data = this.FindResource("IconCalendar") as Geometry,
            Width = 14,
            Height = 14,
            Foreground = FindBrush("MutedTextBrush"),
        });

        var date = new TextBlock
        {
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
        };
        date.Classes.Add("muted");
        date.Bind(TextBlock.TextProperty, new Binding("DateText"));
        dateRow.Children.Add(date);
        content.Children.Add(dateRow);

        layers.Children.Add(content);

        // The clipping trims the UniformToFill image overflow to the 16-pixel rounded corners.
        card.Content = new Border
        {
            CornerRadius = new CornerRadius(16),
            ClipToBounds = true,
            Child = layers,
        };

        return card;
    }

    /// <summary>
    /// Any value that is not an IBrush, including the result for a missing key, becomes null.
    /// </summary>
    private IBrush? FindBrush(string key) => this.FindResource(key) as IBrush;
}
