/*
 * After the markup loads, gives each list in the addons view its item template and layout panel.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace Launcher.App.Views;

public sealed partial class AddonsView : UserControl
{
    public AddonsView()
    {
        // Must run first: it loads the markup and sets the named list fields used below.
        InitializeComponent();

        // The item templates and panels are built in code (the other AddonsView.*.cs files).
        foreach (var shelf in new[] { InstalledList, MostDownloadedList, NewestList, TopRatedList })
        {
            shelf.ItemTemplate = CreateAddonCardTemplate();
            // Uses a factory rather than one panel, because each list needs its own panel
            // instance.
            shelf.ItemsPanel = new FuncTemplate<Panel?>(() => ItemsPanelFactory.BuildThreeColumnPanel());
        }

        // Both lists share one preview template instance.
        TopList.ItemTemplate = SearchResultsList.ItemTemplate = CreateAddonPreviewCardTemplate();
        TopList.ItemsPanel = new FuncTemplate<Panel?>(() => ItemsPanelFactory.BuildFourColumnPanel());
        SearchResultsList.ItemsPanel = GridItemsPanel;
        ScreenshotsList.ItemTemplate = ScreenshotTemplate;
        ScreenshotsList.ItemsPanel = RowItemsPanel;
        ChangelogList.ItemTemplate = ChangelogEntryTemplate;
        ChangelogList.ItemsPanel = ListItemsPanel;
    }
}
