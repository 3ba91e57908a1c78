/*
 * Code-behind whose previous and next handlers step the featured carousel's selection, wrapping
 * around at both ends.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Launcher.App.Views;

public sealed partial class NewsView : UserControl
{
    public NewsView()
    {
        InitializeComponent();
    }

    private void OnPreviousFeatured(object? sender, RoutedEventArgs e)
    {
        // Skipping an empty carousel avoids a modulo by zero.
        if (FeaturedCarousel.ItemCount > 0)
        {
            // Adding ItemCount keeps the remainder non-negative; with 5 items, index 0 becomes 4.
            FeaturedCarousel.SelectedIndex = (FeaturedCarousel.SelectedIndex - 1 + FeaturedCarousel.ItemCount) % FeaturedCarousel.ItemCount;
        }
    }

    private void OnNextFeatured(object? sender, RoutedEventArgs e)
    {
        if (FeaturedCarousel.ItemCount > 0)
        {
            // With 5 items, index 4 wraps to 0.
            FeaturedCarousel.SelectedIndex = (FeaturedCarousel.SelectedIndex + 1) % FeaturedCarousel.ItemCount;
        }
    }
}
