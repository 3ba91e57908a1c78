using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Launcher.App.Localization;
using Launcher.App.ViewModels;

namespace Launcher.App.Views
{
    public sealed partial class DashboardView : UserControl
    {
        /// <summary>The markup of the news section's cards, built afresh for each section.</summary>
        private static readonly Uri NewsCardsUri = new("avares://JalraFen/src/Views/DashboardView.NewsCards.axaml");

        /// <summary>News section: heading row with a "view all" link, followed by the news
        /// items shown either as a three-column card grid or as a list.</summary>
        private Control BuildNewsSection(IServiceProvider services)
        {
            var section = new StackPanel { Spacing = 14 };

            // The titles take the remaining width, and the "view all" link in column 1 is sized to
            // its content.
            var header = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
            section.Children.Add(header);

            var titles = new StackPanel { Spacing = 2 };
            header.Children.Add(titles);

            var titleRow = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10 };
            titles.Children.Add(titleRow);
            // Only the heading row is hidden here. The subtitle has its own HasSubtitle binding, so
            // it can show without the heading.
            titleRow.Bind(IsVisibleProperty, new Binding("HasTitle"));

            var mark = new Border();
            mark.Classes.Add("sectionMark");
            titleRow.Children.Add(mark);

            var heading = new TextBlock();
            titleRow.Children.Add(heading);
            heading.Classes.Add("h2");
            heading.Bind(TextBlock.TextProperty, new Binding("Title"));

            var subtitle = new TextBlock();
            titles.Children.Add(subtitle);
            subtitle.Classes.Add("muted");
            subtitle.FontSize = 13;
            subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle"));
            subtitle.Bind(IsVisibleProperty, new Binding("HasSubtitle"));
            subtitle.Margin = new Thickness(14, 0, 0, 0);

            var viewAll = new Button();
            header.Children.Add(viewAll);
            Grid.SetColumn(viewAll, 1);
            viewAll.Classes.Add("link");
            viewAll.FontSize = 13;
            // TrExtension can return a binding, which keeps the text following language changes,
            // or a plain value. Both cases are handled.
            var viewAllContent = new TrExtension("Dashboard_ViewAll").ProvideValue(services);
            if (viewAllContent is IBinding viewAllBinding)
                viewAll.Bind(ContentControl.ContentProperty, viewAllBinding);
            else
                viewAll.Content = viewAllContent;
            viewAll.Bind(Button.CommandProperty, new Binding("ViewAllCommand"));
            viewAll.VerticalAlignment = VerticalAlignment.Center;

            // The grid and the list are both always built from the same Items source. Only the
            // IsCards and IsCompact flags decide which one is visible. The grid is the markup of
            // DashboardView.NewsCards.axaml, three cards a row.
            // The column count is fixed and rows follow the item count. For example, 7 items give
            // 3 rows, with one card in the last row.
            var newsGrid = (Control)AvaloniaXamlLoader.Load(NewsCardsUri);
            section.Children.Add(newsGrid);
            newsGrid.Margin = new Thickness(0, 0, -18, -18);
            newsGrid.Bind(IsVisibleProperty, new Binding("IsCards"));

            var newsList = new ItemsControl();
            section.Children.Add(newsList);
            newsList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Items"));
            newsList.Bind(IsVisibleProperty, new Binding("IsCompact"));
            newsList.ItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel { Spacing = 10 });
            newsList.ItemTemplate = new FuncDataTemplate<NewsItemViewModel>((_, _) => SectionTemplates.BuildUpdateTile());

            return section;
        }
    }
}
