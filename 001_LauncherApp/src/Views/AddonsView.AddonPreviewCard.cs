/*
 * Builds in code the card shown for each addon in the list. The card's DataContext is the addon
 * item, and every text, image and visibility setting binds to a property of that item. Clicking
 * the card runs a command taken from the enclosing view instead. A fixed-height header holds the
 * cover, an install badge and a rank chip stacked in one cell. Below it come the category, name,
 * description, a stars-and-price row, and the author. Each call returns a new control tree and
 * keeps no shared state.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace Launcher.App.Views;

/// <summary>Vista de addons: grid de tarjetas compactas con preview, categoría, nombre, autor y estrellas.</summary>
public sealed partial class AddonsView : UserControl
{
    /// <summary>Construye la tarjeta de un addon; al pulsarla ejecuta el comando del view model con el addon como parámetro.</summary>
    private static Control BuildAddonPreviewCard()
    {
        // Margin goes only on the right and bottom, so two neighbouring cards end up 16 apart.
        // Stretch lets a card fill the height its container gives it.
        var card = new Button
        {
            Margin = new Thickness(0, 0, 16, 16),
            VerticalAlignment = VerticalAlignment.Stretch,
        };
        card.Classes.Add("newsCard");
        // The card's own DataContext is the addon, so the command is read from the DataContext of
        // the nearest UserControl ancestor. Without RelativeSource, the binding would look for
        // OpenAddonCommand on the addon.
        card.Bind(Button.CommandProperty, new Binding("DataContext.OpenAddonCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) },
        });
        // A path-less Binding passes the current DataContext, the addon itself, as the command
        // parameter.
        card.Bind(Button.CommandParameterProperty, new Binding());

        // Preview
        var previewIcon = new PathIcon
        {
            Width = 36,
            Height = 36,
            Opacity = 0.3,
        };
        // Binding to the resource observable lets the icon take its value once it can reach the
        // resource, and update if the resource changes.
        previewIcon.Bind(PathIcon.DataProperty, previewIcon.GetResourceObservable("IconExtension"));
        // The leading "!" negates HasCover, so the placeholder icon shows only while there is no
        // cover.
        previewIcon.Bind(Visual.IsVisibleProperty, new Binding("!HasCover"));

        // Added after the icon in the same Grid cell, so a loaded cover covers the placeholder;
        // the icon is also hidden by !HasCover.
        var previewImage = new Image { Stretch = Stretch.UniformToFill };
        previewImage.Bind(Image.SourceProperty, new Binding("Cover"));

        var previewFrame = new Border
        {
            CornerRadius = new CornerRadius(10),
            ClipToBounds = true,
            Child = new Grid { Children = { previewIcon, previewImage } },
        };
        // The placeholder brush fills the frame behind the icon when no cover image is drawn.
        previewFrame.Bind(Border.BackgroundProperty, previewFrame.GetResourceObservable("PlaceholderBrush"));

        // Badge
        var badgeText = new TextBlock();
        badgeText.Bind(TextBlock.TextProperty, new Binding("InstallBadgeText"));
        badgeText.Bind(TextBlock.ForegroundProperty, badgeText.GetResourceObservable("PrimaryBrush"));

        // These brushes are fixed ARGB values, unlike the text colour, which follows the theme
        // resource.
        var badge = new Border
        {
            Background = new ImmutableSolidColorBrush(0xE6101622),
            BorderBrush = new ImmutableSolidColorBrush(0x66FBBF24),
            Margin = new Thickness(8),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            Child = badgeText,
        };
        badge.Classes.Add("badge");
        badge.Bind(Visual.IsVisibleProperty, new Binding("IsInstalled"));

        // Etiqueta
        var tagText = new TextBlock { FontSize = 11 };
        tagText.Bind(TextBlock.TextProperty, new Binding("RankText"));

        var tagChip = new Border
        {
            Margin = new Thickness(8),
            Padding = new Thickness(8, 2, 8, 2),
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
            Child = tagText,
        };
        tagChip.Classes.Add("chip");
        // The rank chip appears only when HasRank is true, so an empty RankText leaves no empty
        // chip.
        tagChip.Bind(Visual.IsVisibleProperty, new Binding("HasRank"));

        // Preview, badge and rank share one Grid cell; badge aligns top-left and rank top-right so
        // they overlay the preview without overlapping each other.
        var header = new Grid
        {
            Height = 120,
            Children = { previewFrame, badge, tagChip },
        };

        // Categoría
        var category = new TextBlock { FontSize = 11 };
        category.Classes.Add("subtle");
        category.Bind(TextBlock.TextProperty, new Binding("CategoryName"));
        // Category and description each have their own flag, so missing values collapse instead of
        // leaving blank lines.
        category.Bind(Visual.IsVisibleProperty, new Binding("HasCategory"));

        // Nombre
        var title = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            FontSize = 14,
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        // CharacterEllipsis keeps a long name to one cut line, so cards keep a steady height.
        title.Classes.Add("cardTitle");
        title.Bind(TextBlock.TextProperty, new Binding("Name"));

        // Descripción
        var description = new TextBlock
        {
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap,
            MaxLines = 2,
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        description.Classes.Add("muted");
        description.Bind(TextBlock.TextProperty, new Binding("ShortDescription"));
        description.Bind(Visual.IsVisibleProperty, new Binding("HasShortDescription"));

        // Estrellas y precio
        var stars = new TextBlock
        {
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
        };
        stars.Classes.Add("stars");
        stars.Bind(TextBlock.TextProperty, new Binding("Stars"));

        var priceText = new TextBlock { FontSize = 11 };
        priceText.Bind(TextBlock.TextProperty, new Binding("PriceText"));

        var priceChip = new Border
        {
            Padding = new Thickness(8, 2, 8, 2),
            Child = priceText,
        };
        // Column 1 is the Auto column, so the price chip takes its content width at the right. The
        // stars fill the remaining star column.
        Grid.SetColumn(priceChip, 1);
        priceChip.Classes.Add("chip");
        // The "free" class is on the chip only while IsFree is true. The null third argument
        // leaves the binding's anchor unset.
        priceChip.BindClass("free", new Binding("IsFree"), null);

        var footer = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            Children = { stars, priceChip },
        };

        // Autor
        var author = new TextBlock { FontSize = 11 };
        author.Classes.Add("subtle");
        // The dotted path reads Author from the nested Dto object of the addon.
        author.Bind(TextBlock.TextProperty, new Binding("Dto.Author"));

        // Child order sets the vertical order, so the author line sits last, under the price row.
        card.Content = new StackPanel
        {
            Margin = new Thickness(12),
            Spacing = 8,
            Children = { header, category, title, description, footer, author },
        };

        return card;
    }
}
