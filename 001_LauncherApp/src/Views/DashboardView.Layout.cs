/*
 * Builds the dashboard's visual tree in code: a scrolling, width-capped column holding a greeting
 * header, an offline notice, an error banner with retry, a loading bar, empty-state text and a
 * list of sections. Visibility and text of the status elements come from bindings to DataContext
 * properties, so the view model drives them. Section view model types are mapped to builder
 * methods through the view's data templates, and the sections ItemsControl picks the matching
 * template for each item. Translated text goes through SetTranslated, and icons and brushes come
 * from FindStaticResource.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Launcher.App.Localization;
using Launcher.App.ViewModels;

namespace Launcher.App.Views;

public sealed partial class DashboardView : UserControl
{
    private static void PopulateLayout(IServiceProvider services, DashboardView view)
    {
        var nameScope = new NameScope();

        // Properties, templates and children are all set between BeginInit and EndInit. The name
        // scope is attached and completed only after EndInit.
        view.BeginInit();
        // Alpha is zero, so the background is fully transparent. Because it is still a non-null
        // brush, empty areas of the view take pointer input.
        view.Background = new ImmutableSolidColorBrush(0x00FFFFFFu);

        // Each template ignores its arguments and builds a new control for every matching item. An
        // item whose type matches none of these six gets no template from here.
        view.DataTemplates.Add(new FuncDataTemplate<HeroSectionViewModel>((_, _) => view.BuildFeaturedCarousel()));
        view.DataTemplates.Add(new FuncDataTemplate<ShortcutsSectionViewModel>((_, _) => BuildShortcutsSection()));
        view.DataTemplates.Add(new FuncDataTemplate<AnnouncementsSectionViewModel>((_, _) => BuildAnnouncementsSection(services)));
        view.DataTemplates.Add(new FuncDataTemplate<NewsSectionViewModel>((_, _) => view.BuildNewsSection(services)));
        view.DataTemplates.Add(new FuncDataTemplate<AddonsSectionViewModel>((_, _) => SectionTemplates.BuildAddonsSection(services)));
        view.DataTemplates.Add(new FuncDataTemplate<CustomSectionViewModel>((_, _) => CreateCustomSection()));

        var scrollViewer = new ScrollViewer();
        view.Content = scrollViewer;

        var root = new StackPanel
        {
            Spacing = 28d,
            Margin = new Thickness(32d, 28d, 32d, 40d),
            MaxWidth = 1180d
        };
        scrollViewer.Content = root;

        // Header
        var header = new StackPanel { Spacing = 4d };
        root.Children.Add(header);

        var title = new TextBlock();
        title.Classes.Add("h1");
        title.Bind(TextBlock.TextProperty, new Binding("Greeting"));
        header.Children.Add(title);

        var subtitle = new TextBlock { FontSize = 13d };
        subtitle.Classes.Add("muted");
        SetTranslated(subtitle, TextBlock.TextProperty, "Dashboard_Subtitle", services);
        header.Children.Add(subtitle);

        // Offline notice
        var offlineBorder = new Border
        {
            CornerRadius = new CornerRadius(12d, 12d, 12d, 12d),
            Padding = new Thickness(16d, 10d, 16d, 10d),
            Background = new ImmutableSolidColorBrush(0x26FBBF24u),
            BorderBrush = new ImmutableSolidColorBrush(0x4DFBBF24u),
            BorderThickness = new Thickness(1d, 1d, 1d, 1d)
        };
        // IsOffline is bound straight to IsVisible, so the notice shows only while it is true.
        offlineBorder.Bind(Visual.IsVisibleProperty, new Binding("IsOffline"));
        root.Children.Add(offlineBorder);

        var offlinePanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8d
        };
        offlineBorder.Child = offlinePanel;

        var offlineIcon = new PathIcon
        {
            Data = FindStaticResource(view, "IconCloudOff") as Geometry,
            Width = 16d,
            Height = 16d,
            Foreground = FindStaticResource(view, "PrimaryBrush") as IBrush
        };
        offlinePanel.Children.Add(offlineIcon);

        var offlineText = new TextBlock
        {
            Foreground = FindStaticResource(view, "PrimaryBrush") as IBrush,
            FontSize = 13d
        };
        SetTranslated(offlineText, TextBlock.TextProperty, "Dashboard_Offline", services);
        offlineText.VerticalAlignment = VerticalAlignment.Center;
        offlinePanel.Children.Add(offlineText);

        // Error banner
        var errorBorder = new Border
        {
            CornerRadius = new CornerRadius(12d, 12d, 12d, 12d),
            Padding = new Thickness(16d, 12d, 16d, 12d),
            Background = new ImmutableSolidColorBrush(0x26EF4444u),
            BorderBrush = new ImmutableSolidColorBrush(0x4DEF4444u),
            BorderThickness = new Thickness(1d, 1d, 1d, 1d)
        };
        // Banner shows only when ErrorMessage holds text, so both null and an empty string hide it.
        errorBorder.Bind(Visual.IsVisibleProperty, new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty });
        root.Children.Add(errorBorder);

        // The star column gives the message all the remaining width, and the auto column sizes to
        // the retry button.
        var errorGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(1d, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(0d, GridUnitType.Auto))
            }
        };
        errorBorder.Child = errorGrid;

        var errorText = new TextBlock();
        errorText.Classes.Add("error");
        errorText.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
        errorText.VerticalAlignment = VerticalAlignment.Center;
        errorGrid.Children.Add(errorText);

        var retryButton = new Button();
        // Column 1 is the auto-sized column, so the button sits at the right edge beside the
        // message.
        Grid.SetColumn(retryButton, 1);
        retryButton.Classes.Add("secondary");
        retryButton.Margin = new Thickness(12d, 0d, 0d, 0d);
        SetTranslated(retryButton, ContentControl.ContentProperty, "Retry", services);
        // Retry runs the same RefreshCommand, so the view model decides what a retry reloads.
        retryButton.Bind(Button.CommandProperty, new Binding("RefreshCommand"));
        errorGrid.Children.Add(retryButton);

        // Loading indicator
        var progressBar = new ProgressBar
        {
            IsIndeterminate = true,
            Height = 3d
        };
        progressBar.Bind(Visual.IsVisibleProperty, new Binding("IsLoading"));
        root.Children.Add(progressBar);

        // Empty state
        var emptyText = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(0d, 24d, 0d, 24d)
        };
        emptyText.Classes.Add("muted");
        SetTranslated(emptyText, TextBlock.TextProperty, "Dashboard_Empty", services);
        // Visibility follows IsEmpty alone. It does not look at IsLoading or ErrorMessage.
        emptyText.Bind(Visual.IsVisibleProperty, new Binding("IsEmpty"));
        root.Children.Add(emptyText);

        // Sections
        var sections = new ItemsControl();
        sections.Bind(ItemsControl.ItemsSourceProperty, new Binding("Sections"));
        // CreateSectionsPanel supplies the panel that lays out the generated section controls.
        sections.ItemsPanel = new FuncTemplate<Panel?>(CreateSectionsPanel);
        root.Children.Add(sections);

        view.EndInit();

        NameScope.SetNameScope(view, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Sets a localized value on any property, so both text and button content can be translated.
    /// </summary>
    private static void SetTranslated(AvaloniaObject target, AvaloniaProperty property, string key, IServiceProvider services)
    {
        // ProvideValue may return either a binding or a plain value. A binding is attached, so the
        // text can follow language changes; any other value is set once.
        var value = new TrExtension(key).ProvideValue(services);
        if (value is IBinding binding)
            target.Bind(property, binding);
        else
            target.SetValue(property, value);
    }

    /// <summary>
    /// Looks the key up on the view first and then on the current application. It returns null when
    /// neither has it or when no application exists.
    /// </summary>
    private static object? FindStaticResource(DashboardView view, string key)
    {
        if (view.TryFindResource(key, out var value))
            return value;
        // The pattern check guards against a null Application.Current before its resources are
        // searched.
        return Application.Current is { } app && app.TryFindResource(key, out value) ? value : null;
    }
}
