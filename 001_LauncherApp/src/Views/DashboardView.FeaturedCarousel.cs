/*
 * Builds the dashboard's featured area: a 300-pixel-high carousel whose slides and position come
 * from bindings on the data context, with previous and next buttons laid over it. The buttons only
 * run their bound commands, and the carousel shows whichever slide the bound SelectedIndex names.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Launcher.App.ViewModels;

namespace Launcher.App.Views;

public sealed partial class DashboardView : UserControl
{
    private Control BuildFeaturedCarousel()
    {
        var grid = new Grid { Height = 300 };

        var carousel = new Carousel();
        grid.Children.Add(carousel);
        carousel.Bind(ItemsControl.ItemsSourceProperty, new Binding("Items"));
        carousel.Bind(SelectingItemsControl.SelectedIndexProperty, new Binding("SelectedIndex"));
        // Each slide change fades over 300 ms instead of switching at once.
        carousel.PageTransition = new CrossFade { Duration = TimeSpan.FromMilliseconds(300) };
        carousel.ItemTemplate = HeroSlideTemplate;

        var navigation = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(20)
        };
        // The grid has no row or column definitions, so both children share its one cell, and the
        // later-added panel draws on top of the carousel.
        grid.Children.Add(navigation);
        // The arrow buttons show only while HasMany is true.
        navigation.Bind(IsVisibleProperty, new Binding("HasMany"));

        navigation.Children.Add(CreateNavigationButton("PreviousCommand", "IconChevronLeft"));
        navigation.Children.Add(CreateNavigationButton("NextCommand", "IconChevronRight"));

        return grid;
    }

    private Button CreateNavigationButton(string commandPath, string iconKey)
    {
        var button = new Button();
        button.Classes.Add("icon");
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        // If the icon key is missing or the resource is not a Geometry, the as cast leaves Data
        // null and the icon draws nothing.
        button.Content = new PathIcon
        {
            Data = this.FindResource(iconKey) as Geometry,
            Width = 18,
            Height = 18
        };
        return button;
    }
}
