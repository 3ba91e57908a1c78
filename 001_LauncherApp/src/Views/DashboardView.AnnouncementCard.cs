using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;

namespace Launcher.App.Views;

public sealed partial class DashboardView : UserControl
{
    private partial class SectionTemplates
    {
        /// <summary>
        /// Builds an announcement or event card in code and returns its root; services supplies the service
        /// provider that the StaticResource lookups resolve against.
        /// </summary>
        public static Control BuildAnnouncementCard(IServiceProvider services)
        {
            var root = new Border
            {
                Margin = new Thickness(0, 0, 14, 14),
                CornerRadius = new CornerRadius(14, 14, 14, 14),
                ClipToBounds = true,
            };
            // Background comes from the data context's BackgroundBrush value, not a theme brush.
            // ClipToBounds above lets the rounded corners also trim the banner image and accent
            // strip.
            root.Bind(Border.BackgroundProperty, new Binding("BackgroundBrush"));
            root.BorderBrush = new StaticResourceExtension("BorderBrush").ProvideValue(services) as IBrush;
            root.BorderThickness = new Thickness(1, 1, 1, 1);

            // Columns: a fixed 4-pixel accent strip, an Auto banner column that collapses to
            // nothing when the banner is hidden, and the details taking the remaining width.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("4,Auto,*"),
            };
            root.Child = grid;

            var accentStrip = new Border();
            grid.Children.Add(accentStrip);
            // The strip, both header icons and the date text all bind to the same AccentBrush
            // value, so one brush sets the card's accent colour.
            accentStrip.Bind(Border.BackgroundProperty, new Binding("AccentBrush"));

            var imageHost = new Border();
            grid.Children.Add(imageHost);
            Grid.SetColumn(imageHost, 1);
            imageHost.Width = 150;
            imageHost.Bind(Visual.IsVisibleProperty, new Binding("HasImage"));
            imageHost.ClipToBounds = true;

            var bannerImage = new Image();
            imageHost.Child = bannerImage;
            bannerImage.Bind(Image.SourceProperty, new Binding("Image"));
            // UniformToFill crops the picture to fill the 150-pixel column without distortion, and
            // the host's clipping hides the overflow.
            bannerImage.Stretch = Stretch.UniformToFill;

            var details = new StackPanel();
            grid.Children.Add(details);
            Grid.SetColumn(details, 2);
            details.Margin = new Thickness(18, 14, 18, 14);
            details.Spacing = 6;

            var header = new StackPanel();
            details.Children.Add(header);
            header.Orientation = Orientation.Horizontal;
            header.Spacing = 8;

            var campaignIcon = new PathIcon();
            header.Children.Add(campaignIcon);
            campaignIcon.Data = new StaticResourceExtension("IconCampaign").ProvideValue(services) as Geometry;
            campaignIcon.Width = 16;
            campaignIcon.Height = 16;
            campaignIcon.Bind(TemplatedControl.ForegroundProperty, new Binding("AccentBrush"));
            // The negated binding makes the two icons mutually exclusive: the campaign icon shows
            // for an announcement, the calendar icon for an event.
            campaignIcon.Bind(Visual.IsVisibleProperty, new Binding("!IsEvent"));

            var calendarIcon = new PathIcon();
            header.Children.Add(calendarIcon);
            calendarIcon.Data = new StaticResourceExtension("IconCalendar").ProvideValue(services) as Geometry;
            calendarIcon.Width = 16;
            calendarIcon.Height = 16;
            calendarIcon.Bind(TemplatedControl.ForegroundProperty, new Binding("AccentBrush"));
            calendarIcon.Bind(Visual.IsVisibleProperty, new Binding("IsEvent"));

            var title = new TextBlock();
            header.Children.Add(title);
            title.Bind(TextBlock.TextProperty, new Binding("Title"));
            title.FontWeight = FontWeight.Bold;
            title.FontSize = 15;
            title.TextWrapping = TextWrapping.Wrap;

            var body = new TextBlock();
            details.Children.Add(body);
            body.Classes.Add("muted");
            body.FontSize = 13;
            body.Bind(TextBlock.TextProperty, new Binding("Body"));
            body.TextWrapping = TextWrapping.Wrap;
            body.Bind(Visual.IsVisibleProperty, new Binding("HasBody"));

            // Footer columns "*,Auto" keep the button at its natural width on the right, while the
            // date text takes the remaining space.
            var footer = new Grid();
            details.Children.Add(footer);
            footer.ColumnDefinitions = new ColumnDefinitions("*,Auto");
            footer.Margin = new Thickness(0, 4, 0, 0);

            var whenText = new TextBlock();
            footer.Children.Add(whenText);
            whenText.FontSize = 12;
            whenText.FontWeight = FontWeight.SemiBold;
            whenText.Bind(TextBlock.ForegroundProperty, new Binding("AccentBrush"));
            whenText.Bind(TextBlock.TextProperty, new Binding("WhenText"));
            whenText.VerticalAlignment = VerticalAlignment.Center;
            whenText.Bind(Visual.IsVisibleProperty, new Binding("HasWhen"));

            var sourceButton = new Button();
            footer.Children.Add(sourceButton);
            Grid.SetColumn(sourceButton, 1);
            sourceButton.Classes.Add("link");
            sourceButton.FontSize = 13;
            // Every binding here is a string path resolved at runtime, so renaming a view-model
            // member breaks it silently instead of failing to compile.
            sourceButton.Bind(Button.CommandProperty, new Binding("OpenCommand"));
            sourceButton.Bind(Visual.IsVisibleProperty, new Binding("HasLink"));

            var buttonContent = new StackPanel();
            sourceButton.Content = buttonContent;
            buttonContent.Orientation = Orientation.Horizontal;
            buttonContent.Spacing = 5;

            var linkText = new TextBlock();
            buttonContent.Children.Add(linkText);
            linkText.Bind(TextBlock.TextProperty, new Binding("ButtonLabel"));

            var openIcon = new PathIcon();
            buttonContent.Children.Add(openIcon);
            openIcon.Data = new StaticResourceExtension("IconOpenInNew").ProvideValue(services) as Geometry;
            openIcon.Width = 13;
            openIcon.Height = 13;

            return root;
        }
    }
}
