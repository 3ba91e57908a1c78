/*
 * Builds, in code, the controls for two dashboard sections: a clickable tile for one update entry,
 * and an add-ons section made of a header, a "view all" link and a grid of add-on cards. The
 * builders take no data; every shown value and command comes from bindings against the DataContext
 * each control inherits once it is placed in the tree. BuildAddonsSection plugs BuildAddonsPanel
 * and BuildAddonCard into its ItemsControl as templates, so those run when the ItemsControl builds
 * its panel and each item's card.
 */
namespace Launcher.App.Views
{
    using System;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Controls.Primitives;
    using Avalonia.Controls.Templates;
    using Avalonia.Data;
    using Avalonia.Layout;
    using Avalonia.Media;
    using Launcher.App.Localization;
    using Launcher.App.ViewModels;

    public sealed partial class DashboardView : UserControl
    {
        private partial class SectionTemplates
        {
            /// <summary>
            /// Builds one clickable update tile. The item is expected to expose Title, Excerpt and
            /// DateText, and an ancestor ItemsControl's DataContext must provide OpenCommand.
            /// </summary>
            public static Control BuildUpdateTile()
            {
                var button = new Button
                {
                    Padding = new Thickness(16d, 12d, 16d, 12d)
                };
                button.Classes.Add("tile");
                // The tile's own DataContext is the item, so the command is found by walking up to
                // the nearest ItemsControl and reading OpenCommand from its DataContext; the
                // binding only resolves once the tile sits under an ItemsControl.
                button.Bind(Button.CommandProperty, new Binding("DataContext.OpenCommand")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                    {
                        AncestorType = typeof(ItemsControl)
                    }
                });
                // A Binding with no path yields the DataContext itself, so the clicked item
                // becomes the command parameter passed to OpenCommand.
                button.Bind(Button.CommandParameterProperty, new Binding());

                // Icon and date take their natural widths in the Auto columns, and the text takes
                // whatever width is left in the star column.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                    ColumnSpacing = 14d
                };
                button.Content = grid;

                var iconBubble = new Border
                {
                    Width = 34d,
                    Height = 34d,
                    CornerRadius = new CornerRadius(10d, 10d, 10d, 10d)
                };
                iconBubble.Classes.Add("iconBubble");
                grid.Children.Add(iconBubble);

                var icon = new PathIcon
                {
                    Width = 16d,
                    Height = 16d
                };
                // The icon geometry is looked up from the icon's place in the tree and follows
                // that resource if it changes or only appears after the tile is attached.
                icon.Bind(PathIcon.DataProperty, icon.GetResourceObservable("IconUpgrade"));
                iconBubble.Child = icon;

                var textPanel = new StackPanel
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Spacing = 2d
                };
                // Placing the text in the star column keeps long titles and excerpts inside the
                // remaining width, where CharacterEllipsis trims them instead of pushing the date
                // out.
                Grid.SetColumn(textPanel, 1);
                grid.Children.Add(textPanel);

                var title = new TextBlock
                {
                    FontWeight = FontWeight.Bold,
                    FontSize = 14d,
                    TextTrimming = TextTrimming.CharacterEllipsis
                };
                title.Classes.Add("cardTitle");
                title.Bind(TextBlock.TextProperty, new Binding("Title"));
                textPanel.Children.Add(title);

                var subtitle = new TextBlock
                {
                    FontSize = 12d,
                    TextTrimming = TextTrimming.CharacterEllipsis
                };
                subtitle.Classes.Add("subtle");
                subtitle.Bind(TextBlock.TextProperty, new Binding("Excerpt"));
                textPanel.Children.Add(subtitle);

                var date = new TextBlock
                {
                    FontSize = 12d,
                    VerticalAlignment = VerticalAlignment.Center
                };
                Grid.SetColumn(date, 2);
                date.Classes.Add("subtle");
                date.Bind(TextBlock.TextProperty, new Binding("DateText"));
                grid.Children.Add(date);

                return button;
            }

            /// <summary>
            /// Builds the add-ons section: a header with a title and a "view all" link, then the
            /// add-on cards taken from Items.
            /// </summary>
            public static Control BuildAddonsSection(IServiceProvider services)
            {
                var root = new StackPanel
                {
                    Spacing = 14d
                };

                // The title takes the star column and the link sits at its natural width on the
                // right.
                var header = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,Auto")
                };
                root.Children.Add(header);

                var titlePanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 10d
                };
                // When HasTitle is false the mark and title vanish, but the link keeps its place
                // in the right column.
                titlePanel.Bind(Visual.IsVisibleProperty, new Binding("HasTitle"));
                header.Children.Add(titlePanel);

                var sectionMark = new Border();
                sectionMark.Classes.Add("sectionMark");
                titlePanel.Children.Add(sectionMark);

                var title = new TextBlock();
                title.Classes.Add("h2");
                title.Bind(TextBlock.TextProperty, new Binding("Title"));
                titlePanel.Children.Add(title);

                var viewAll = new Button
                {
                    FontSize = 13d
                };
                Grid.SetColumn(viewAll, 1);
                viewAll.Classes.Add("link");
                // The translation may come back as a binding or as a plain value, so both are
                // handled: a binding is attached to Content, anything else is set directly.
                object viewAllText = new TrExtension("Dashboard_ViewAll").ProvideValue(services);
                if (viewAllText is IBinding viewAllBinding)
                {
                    viewAll.Bind(ContentControl.ContentProperty, viewAllBinding);
                }
                else
                {
                    viewAll.Content = viewAllText;
                }
                viewAll.Bind(Button.CommandProperty, new Binding("ViewAllCommand"));
                header.Children.Add(viewAll);

                // Negative right and bottom margins let the item area reach 16 units past the
                // section's right and bottom edges.
                var items = new ItemsControl
                {
                    Margin = new Thickness(0d, 0d, -16d, -16d),
                    ItemsPanel = new FuncTemplate<Panel?>(() => BuildAddonsPanel()),
                    ItemTemplate = new FuncDataTemplate<AddonCardViewModel>((_, _) => BuildAddonCard())
                };
                // Items comes from the section's DataContext, and each entry gets a card built by
                // the AddonCardViewModel template.
                items.Bind(ItemsControl.ItemsSourceProperty, new Binding("Items"));
                root.Children.Add(items);

                return root;
            }

            public static Panel BuildAddonsPanel()
            {
                var grid = new UniformGrid();
                // Template priority sets five columns as a default that a locally set value on the
                // panel still overrides.
                grid.SetValue(UniformGrid.ColumnsProperty, 5, BindingPriority.Template);
                return grid;
            }
        }
    }
}
