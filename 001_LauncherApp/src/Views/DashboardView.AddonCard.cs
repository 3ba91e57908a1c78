/*
 * Builds, in code, a clickable card for one add-on item: a button whose content stacks a cover
 * area, the name, a star line and a short description, each bound to properties of the item set as
 * its data context. Clicking runs the open command taken from the data context of the nearest
 * enclosing ItemsControl. The placeholder brush and icon are looked up in application resources
 * when the card is built and are left unset if not found.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using Launcher.App.ViewModels;

namespace Launcher.App.Views;

public sealed partial class DashboardView : UserControl
{
    /// <summary>
    /// Each call returns a new, separate control tree, so the method can supply one card per item.
    /// </summary>
    private static Button BuildAddonCard()
    {
        var card = new Button
        {
            Margin = new Thickness(0, 0, 16, 16),
            VerticalAlignment = VerticalAlignment.Stretch
        };
        card.Classes.Add("newsCard");

        // The command lives on the add-on section that owns the items list.
        card.Bind(Button.CommandProperty, new Binding("DataContext.OpenCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(ItemsControl)
            }
        });
        // A path-less binding targets the DataContext itself, so the command receives the whole
        // item rather than one of its properties.
        card.Bind(Button.CommandParameterProperty, new Binding());

        var content = new StackPanel
        {
            Margin = new Thickness(12),
            Spacing = 8
        };
        card.Content = content;

        var imageFrame = new Border
        {
            Height = 100,
            CornerRadius = new CornerRadius(10),
            ClipToBounds = true
        };
        // Assumes an application instance exists; if the resource is missing, or is not a brush,
        // the frame keeps no background.
        if (Application.Current!.TryFindResource("PlaceholderBrush", out var placeholderBrush))
        {
            imageFrame.Background = placeholderBrush as IBrush;
        }
        content.Children.Add(imageFrame);

        var imageGrid = new Grid();
        imageFrame.Child = imageGrid;

        var placeholderIcon = new PathIcon
        {
            Width = 36,
            Height = 36,
            Opacity = 0.3
        };
        if (Application.Current!.TryFindResource("IconExtension", out var iconData))
        {
            placeholderIcon.Data = iconData as Geometry;
        }
        // The icon shows only while the item reports no cover; the cover is bound regardless.
        placeholderIcon.Bind(Visual.IsVisibleProperty, new Binding("!HasCover"));
        imageGrid.Children.Add(placeholderIcon);

        var thumbnail = new Image
        {
            Stretch = Stretch.UniformToFill
        };
        thumbnail.Bind(Image.SourceProperty, new Binding("Cover"));
        // Added after the icon in the same grid cell, so a loaded cover draws over it;
        // UniformToFill crops the image to the frame's rounded corners because the frame clips to
        // its bounds.
        imageGrid.Children.Add(thumbnail);

        var title = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            FontSize = 14,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        title.Classes.Add("cardTitle");
        title.Bind(TextBlock.TextProperty, new Binding("Name"));
        content.Children.Add(title);

        var stars = new TextBlock
        {
            FontSize = 12
        };
        stars.Classes.Add("stars");
        stars.Bind(TextBlock.TextProperty, new Binding("Stars"));
        content.Children.Add(stars);

        var subtitle = new TextBlock
        {
            FontSize = 11
        };
        subtitle.Classes.Add("subtle");
        subtitle.Bind(TextBlock.TextProperty, new Binding("ShortDescription"));
        content.Children.Add(subtitle);

        return card;
    }
}
