/*
 * Builds, in code rather than markup, the data templates that turn each AddonCardViewModel into a
 * clickable tile. Each template builds a fresh control tree per item. BuildAddonCard makes a
 * button whose content is a two-column grid, with a cover or placeholder icon on the left and the
 * name, stars, downloads and free chip on the right. Every shown value comes from bindings to the
 * item, while a click goes to the command on the enclosing view's data context.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Launcher.App.ViewModels;

namespace Launcher.App.Views
{
    public sealed partial class AddonsView : UserControl
    {
        /// <summary>
        /// The template ignores its item and owner arguments. The card reaches its item only
        /// through bindings resolved against the DataContext it inherits, so one build method
        /// serves every AddonCardViewModel.
        /// </summary>
        private IDataTemplate CreateAddonCardTemplate()
        {
            return new FuncDataTemplate<AddonCardViewModel>((_, _) => BuildAddonCard());
        }

        /// <summary>
        /// Uses the same pattern as the full card, but the control tree comes from
        /// BuildAddonPreviewCard.
        /// </summary>
        private IDataTemplate CreateAddonPreviewCardTemplate()
        {
            return new FuncDataTemplate<AddonCardViewModel>((_, _) => BuildAddonPreviewCard());
        }

        private Control BuildAddonCard()
        {
            var button = new Button
            {
                Padding = new Thickness(10, 10, 10, 10),
                Margin = new Thickness(0, 0, 0, 8),
            };
            button.Classes.Add("tile");
            // Inside the template the DataContext is the card view model, so the command is looked
            // up on the nearest ancestor UserControl's DataContext, which this path expects to be
            // an AddonsViewModel.
            button.Bind(Button.CommandProperty, new Binding("DataContext." + nameof(AddonsViewModel.OpenAddonCommand))
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(UserControl),
                },
            });
            // An empty Binding passes the card's own view model as the command parameter, which
            // tells OpenAddonCommand which add-on was clicked.
            button.Bind(Button.CommandParameterProperty, new Binding());

            var layout = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                },
                ColumnSpacing = 12,
            };
            button.Content = layout;

            // ClipToBounds makes the rounded corners of the 52x52 frame cut off the cover image,
            // and the placeholder brush fills the frame behind it.
            var iconFrame = new Border
            {
                Width = 52,
                Height = 52,
                CornerRadius = new CornerRadius(10, 10, 10, 10),
                ClipToBounds = true,
                Background = this.FindResource("PlaceholderBrush") as IBrush,
            };
            layout.Children.Add(iconFrame);

            // Both icon children sit in the single cell of this grid, so a loaded cover draws over
            // the placeholder glyph.
            var iconGrid = new Grid();
            iconFrame.Child = iconGrid;

            var placeholderIcon = new PathIcon
            {
                Data = this.FindResource("IconExtension") as Geometry,
                Width = 22,
                Height = 22,
                Opacity = 0.3,
            };
            // The "!" prefix negates HasCover, so the placeholder glyph shows only when there is no
            // cover.
            placeholderIcon.Bind(Visual.IsVisibleProperty, new Binding("!" + nameof(AddonCardViewModel.HasCover)));
            iconGrid.Children.Add(placeholderIcon);

            // UniformToFill scales the cover until it covers the square and then crops the
            // overflow. For example, a 104x52 cover keeps scale 1 and is cropped to its middle
            // 52x52.
            var iconImage = new Image
            {
                Stretch = Stretch.UniformToFill,
            };
            iconImage.Bind(Image.SourceProperty, new Binding(nameof(AddonCardViewModel.Cover)));
            iconGrid.Children.Add(iconImage);

            var details = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                Spacing = 3,
            };
            // The star column takes the width left after the icon, so a long title is trimmed with
            // an ellipsis instead of pushing the meta row wider.
            Grid.SetColumn(details, 1);
            layout.Children.Add(details);

            var title = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                FontSize = 14,
                TextTrimming = TextTrimming.CharacterEllipsis,
            };
            title.Classes.Add("cardTitle");
            title.Bind(TextBlock.TextProperty, new Binding(nameof(AddonCardViewModel.Name)));
            details.Children.Add(title);

            var meta = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
            };
            details.Children.Add(meta);

            var stars = new TextBlock
            {
                FontSize = 11,
                VerticalAlignment = VerticalAlignment.Center,
            };
            stars.Classes.Add("stars");
            stars.Bind(TextBlock.TextProperty, new Binding(nameof(AddonCardViewModel.Stars)));
            meta.Children.Add(stars);

            var downloads = new TextBlock
            {
                FontSize = 11,
                VerticalAlignment = VerticalAlignment.Center,
            };
            downloads.Classes.Add("subtle");
            downloads.Bind(TextBlock.TextProperty, new Binding(nameof(AddonCardViewModel.DownloadsText)));
            meta.Children.Add(downloads);

            var chip = new Border
            {
                Padding = new Thickness(6, 1, 6, 1),
            };
            chip.Classes.Add("chip");
            // The free chip: shown, in the "free" styling, only for free add-ons.
            chip.BindClass("free", new Binding(nameof(AddonCardViewModel.IsFree)), null);
            chip.Bind(Visual.IsVisibleProperty, new Binding(nameof(AddonCardViewModel.IsFree)));
            meta.Children.Add(chip);

            var freeLabel = new TextBlock
            {
                FontSize = 10,
            };
            // The label shows PriceText rather than a fixed word, though the chip itself is
            // visible only when IsFree is true.
            freeLabel.Bind(TextBlock.TextProperty, new Binding(nameof(AddonCardViewModel.PriceText)));
            chip.Child = freeLabel;

            // The button is the root of the card, so the whole tile is the click target.
            return button;
        }
    }
}
