/*
 * Builds the dashboard's announcements block in code: an optional header with a marker and title,
 * above an item list laid out in a uniform grid. Its values come from bindings on the inherited
 * DataContext (HasTitle, Title, Items, IsEvents), so the tree is built once and the data drives
 * visibility, text, cards and column count.
 */
namespace Launcher.App.Views;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Launcher.App.ViewModels;

public sealed partial class DashboardView : UserControl
{
    private static Control BuildAnnouncementsSection(IServiceProvider services)
    {
        var section = new StackPanel
        {
            Spacing = 14,
        };

        var header = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
        };
        // Hides the whole header, marker included, when HasTitle is false.
        header.Bind(Visual.IsVisibleProperty, new Binding("HasTitle"));

        var mark = new Border();
        mark.Classes.Add("sectionMark");
        header.Children.Add(mark);

        var title = new TextBlock();
        title.Classes.Add("h2");
        title.Bind(TextBlock.TextProperty, new Binding("Title"));
        header.Children.Add(title);

        section.Children.Add(header);

        // Each card is built without reading its item; it gets its AnnouncementViewModel through
        // the DataContext that the template assigns.
        var items = new ItemsControl
        {
            Margin = new Thickness(0, 0, -14, -14),
            ItemsPanel = new FuncTemplate<Panel>(BuildEventsGrid),
            ItemTemplate = new FuncDataTemplate<AnnouncementViewModel>((_, _) => SectionTemplates.BuildAnnouncementCard(services)),
        };
        items.Bind(ItemsControl.ItemsSourceProperty, new Binding("Items"));
        section.Children.Add(items);

        return section;
    }

    /// <summary>
    /// The IsEvents binding resolves against the section's DataContext, not an item.
    /// </summary>
    private static Panel BuildEventsGrid()
    {
        var grid = new UniformGrid();
        // Column count comes from IsEvents through a converter rather than being fixed: events sit
        // two to a row, announcements one.
        grid.Bind(UniformGrid.ColumnsProperty, new Binding("IsEvents")
        {
            Converter = Converters.EventsColumns,
        });
        return grid;
    }
}
