/*
 * Builds the launcher's main screen entirely in code as a three-row grid: a header with brand,
 * tabs, offline badge and account actions; a content area; and a footer with game selectors,
 * status, progress and action buttons. Every control is wired through string-path bindings, so the
 * view keeps no state of its own and follows the properties and commands of whatever object is its
 * DataContext, many of them under its Game property. Theme values come from application resources
 * looked up once as each control is created. Visible text comes through Translate, which binds or
 * sets a localized value by key. Boolean flags decide which overlapping elements show: sign-in or
 * account controls, the progress overlay over the current section, and two toasts in the
 * bottom-right corner.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Platform;
using Launcher.App.Localization;
using Launcher.Core.Api;
using System;

namespace Launcher.App.Views;

public sealed partial class MainView : UserControl
{
    /// <summary>
    /// The whole control tree is built here, once, when the view is constructed. Every binding path
    /// below is resolved later against whatever DataContext the view has or inherits, and it shows
    /// nothing until one is present.
    /// </summary>
    public MainView() => InitializeComponent();

    /// <summary>
    /// The rows are Auto, star, Auto: header and footer take their natural height and the content
    /// area gets the rest. The header stays in row 0 because its row is never set, while
    /// BuildContent and BuildFooter set rows 1 and 2 on their own results, so the order of the Add
    /// calls does not decide which row a part lands in.
    /// </summary>
    private void InitializeComponent()
    {
        Background = Resource<IBrush>("BackgroundBrush");

        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,*,Auto") };
        Content = root;
        root.Children.Add(BuildHeader());
        root.Children.Add(BuildContent());
        root.Children.Add(BuildFooter());
    }

    private Border BuildHeader()
    {
        // The brand and navigation columns size to their content. The star column takes the
        // remaining width and holds the centered offline badge, and the actions sit at the right
        // edge.
        var columns = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto") };

        // AssetLoader.Open throws when the embedded asset cannot be found, so a missing logo stops
        // the view from being built at all.
        var logo = new Image
        {
            Source = new Bitmap(AssetLoader.Open(new Uri("avares://JalraFen/Assets/logo.png"))),
            Width = 42,
            Height = 42,
        };

        var title = new TextBlock { FontSize = 17, FontWeight = FontWeight.Bold };
        Translate(title, TextBlock.TextProperty, "AppTitle");

        var tagline = new TextBlock
        {
            FontSize = 9,
            LetterSpacing = 2,
            Foreground = new ImmutableSolidColorBrush(0xB3FBBF24),
            FontWeight = FontWeight.Medium,
        };
        Translate(tagline, TextBlock.TextProperty, "Brand_Tagline");

        var brand = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            VerticalAlignment = VerticalAlignment.Center,
            Children =
            {
                logo,
                new StackPanel
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Spacing = 2,
                    Children = { title, tagline },
                },
            },
        };
        columns.Children.Add(brand);

        // The left margin separates the tabs from the brand. Stretch lets each nav button fill the
        // header's full height.
        var navigation = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 2,
            Margin = new Thickness(32, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Stretch,
            Children =
            {
                CreateNavButton("IconHome", "Nav_Home", "ShowHomeCommand", "IsHomeTab"),
                CreateNavButton("IconArticle", "Nav_News", "ShowNewsCommand", "IsNewsTab"),
                CreateNavButton("IconExtension", "Nav_Addons", "ShowAddonsCommand", "IsAddonsTab"),
                CreateNavButton("IconHelp", "Nav_Support", "OpenSupportCommand", null),
            },
        };
        // The navigation goes in column 1; the brand was added without a column and so stays in
        // the default column 0.
        Grid.SetColumn(navigation, 1);
        columns.Children.Add(navigation);

        var offlineText = new TextBlock
        {
            Foreground = Resource<IBrush>("PrimaryBrush"),
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
        };
        Translate(offlineText, TextBlock.TextProperty, "Home_Offline");

        // The badge is centered inside the star column, so it floats in the free space between the
        // tabs and the action buttons, whatever the window width.
        var offlineBadge = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            CornerRadius = new CornerRadius(9999),
            Padding = new Thickness(12, 5, 12, 5),
            Background = new ImmutableSolidColorBrush(0x26FBBF24),
            BorderBrush = new ImmutableSolidColorBrush(0x4DFBBF24),
            BorderThickness = new Thickness(1),
            Child = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 6,
                Children =
                {
                    new PathIcon
                    {
                        Data = Resource<Geometry>("IconCloudOff"),
                        Width = 14,
                        Height = 14,
                        Foreground = Resource<IBrush>("PrimaryBrush"),
                    },
                    offlineText,
                },
            },
        };
        Grid.SetColumn(offlineBadge, 2);
        // The whole badge, icon and text together, appears only while IsOffline is true.
        offlineBadge.Bind(IsVisibleProperty, new Binding("IsOffline"));
        columns.Children.Add(offlineBadge);

        var actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(actions, 3);
        // The account, logout and sign-in buttons bind to opposite values of IsAuthenticated, so
        // exactly one set is visible at a time.
        actions.Children.Add(BuildAccountButton());

        // Unlike the account, logout and sign-in buttons, the settings button has no visibility
        // binding, so it shows whether or not the user is signed in.
        var settingsButton = new Button
        {
            Content = new PathIcon { Data = Resource<Geometry>("IconSettings"), Width = 18, Height = 18 },
        };
        // The "icon" class, like "primary", "secondary", "nav" and "toast" elsewhere, only names a
        // style hook; no look is set for it in this view.
        settingsButton.Classes.Add("icon");
        settingsButton.Bind(Button.CommandProperty, new Binding("OpenSettingsCommand"));
        Translate(settingsButton, ToolTip.TipProperty, "Home_Settings");
        actions.Children.Add(settingsButton);

        var logoutButton = new Button
        {
            Content = new PathIcon { Data = Resource<Geometry>("IconLogout"), Width = 17, Height = 17 },
        };
        logoutButton.Classes.Add("icon");
        logoutButton.Bind(Button.CommandProperty, new Binding("LogoutCommand"));
        Translate(logoutButton, ToolTip.TipProperty, "Home_Logout");
        // This uses the same flag as the account button, so logout and account appear and
        // disappear together.
        logoutButton.Bind(IsVisibleProperty, new Binding("IsAuthenticated"));
        actions.Children.Add(logoutButton);

        var signInButton = new Button { Padding = new Thickness(20, 10, 20, 10) };
        signInButton.Classes.Add("primary");
        // The content is the translated value itself rather than a child control, so the button
        // shows plain text.
        Translate(signInButton, ContentControl.ContentProperty, "Home_SignIn");
        signInButton.Bind(Button.CommandProperty, new Binding("SignInCommand"));
        // The leading "!" makes the binding negate the boolean. Sign-in is shown only while
        // IsAuthenticated is false.
        signInButton.Bind(IsVisibleProperty, new Binding("!IsAuthenticated"));
        actions.Children.Add(signInButton);

        columns.Children.Add(actions);

        return new Border
        {
            Background = Resource<IBrush>("HeaderBrush"),
            BorderBrush = Resource<IBrush>("BorderDarkBrush"),
            BorderThickness = new Thickness(0, 0, 0, 1),
            Padding = new Thickness(24, 6, 24, 6),
            Child = columns,
        };
    }

    private Button BuildAccountButton()
    {
        // The padding is 6 on the left and 14 on the right, so the avatar sits close to the left
        // edge and the name has more room after it.
        var button = new Button { Padding = new Thickness(6, 4, 14, 4) };
        button.Classes.Add("secondary");
        button.Bind(Button.CommandProperty, new Binding("OpenProfileCommand"));
        Translate(button, ToolTip.TipProperty, "Home_MyAccount");
        // Shown only while IsAuthenticated is true, the opposite of the sign-in button's negated
        // binding.
        button.Bind(IsVisibleProperty, new Binding("IsAuthenticated"));

        // UniformToFill scales the avatar to cover the whole frame and crops whatever does not
        // fit.
        var avatar = new Image { Stretch = Stretch.UniformToFill };
        avatar.Bind(Image.SourceProperty, new Binding("Avatar"));

        // The corner radius of 15 is half the 30-unit size, which rounds the frame into a circle.
        // ClipToBounds stops the filled image from drawing past the frame.
        var avatarFrame = new Border
        {
            Width = 30,
            Height = 30,
            CornerRadius = new CornerRadius(15),
            ClipToBounds = true,
            Background = Resource<IBrush>("CardSolidBrush"),
            BorderBrush = new ImmutableSolidColorBrush(0x66FBBF24),
            BorderThickness = new Thickness(1),
            Child = avatar,
        };

        var name = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontWeight = FontWeight.SemiBold,
            FontSize = 13,
        };
        name.Bind(TextBlock.TextProperty, new Binding("DisplayName"));

        button.Content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10,
            Children = { avatarFrame, name },
        };
        return button;
    }

    private Grid BuildContent()
    {
        var content = new Grid();
        // Row 1 is the star row, so this area takes all the height left between header and footer.
        Grid.SetRow(content, 1);

        // Child order sets drawing order within the one shared cell: the two orb layers first,
        // then the page, the progress overlay and finally the toasts on top. Hit testing is off on
        // the orbs, so they never take pointer input.
        content.Children.Add(new Border { Background = Resource<IBrush>("OrbPrimaryBrush"), IsHitTestVisible = false });
        content.Children.Add(new Border { Background = Resource<IBrush>("OrbAccentBrush"), IsHitTestVisible = false });

        var page = new ContentControl();
        // Whatever object CurrentSection holds is shown here. The ContentControl shows a control
        // directly and looks up a data template for any other value.
        page.Bind(ContentControl.ContentProperty, new Binding("CurrentSection"));
        content.Children.Add(page);

        // The overlay is added after the page in the same grid cell, so it draws on top. Its
        // opaque background hides the page while Game.IsDetailsVisible is true.
        var progressView = new GameProgressView();
        // Binding the DataContext to Game makes the paths inside GameProgressView resolve against
        // the Game object instead of this view's own DataContext.
        progressView.Bind(DataContextProperty, new Binding("Game"));
        var progressOverlay = new Border
        {
            Background = Resource<IBrush>("BackgroundBrush"),
            Child = progressView,
        };
        progressOverlay.Bind(IsVisibleProperty, new Binding("Game.IsDetailsVisible"));
        content.Children.Add(progressOverlay);

        // The stack hugs the bottom-right corner at a fixed width of 400. A hidden child takes no
        // space in a StackPanel, so a single visible toast sits at the bottom. When both show, the
        // update toast is above the game prompt because it is added first.
        var toasts = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Bottom,
            Margin = new Thickness(24),
            Spacing = 12,
            Width = 400,
        };
        toasts.Children.Add(BuildUpdateToast());
        toasts.Children.Add(BuildGamePromptToast());
        content.Children.Add(toasts);

        return content;
    }

    /// <summary>
    /// Visible only while HasUpdateReady is true. "Later" uses the same text key as the game prompt.
    /// </summary>
    private Border BuildUpdateToast()
    {
        var title = new TextBlock { FontWeight = FontWeight.Bold, VerticalAlignment = VerticalAlignment.Center };
        Translate(title, TextBlock.TextProperty, "Update_ReadyTitle");

        var message = new TextBlock { FontSize = 13, TextWrapping = TextWrapping.Wrap };
        message.Classes.Add("muted");
        // The message text comes from UpdateReadyMessage, not from a translation key, so its
        // wording is whatever the data context supplies.
        message.Bind(TextBlock.TextProperty, new Binding("UpdateReadyMessage"));

        var laterButton = new Button();
        laterButton.Classes.Add("secondary");
        Translate(laterButton, ContentControl.ContentProperty, "Game_PromptLater");
        // The button only runs DismissUpdateCommand. The toast hides when HasUpdateReady turns
        // false, not through anything in this view.
        laterButton.Bind(Button.CommandProperty, new Binding("DismissUpdateCommand"));

        var restartButton = new Button { Padding = new Thickness(18, 9, 18, 9) };
        restartButton.Classes.Add("primary");
        Translate(restartButton, ContentControl.ContentProperty, "Update_Restart");
        restartButton.Bind(Button.CommandProperty, new Binding("RestartToUpdateCommand"));

        var toast = new Border
        {
            Child = new StackPanel
            {
                Spacing = 10,
                Children =
                {
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 10,
                        Children =
                        {
                            new PathIcon
                            {
                                Data = Resource<Geometry>("IconUpgrade"),
                                Width = 20,
                                Height = 20,
                                Foreground = Resource<IBrush>("AccentBrush"),
                            },
                            title,
                        },
                    },
                    message,
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 8,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Children = { laterButton, restartButton },
                    },
                },
            },
        };
        toast.Classes.Add("toast");
        toast.Bind(IsVisibleProperty, new Binding("HasUpdateReady"));
        return toast;
    }

    /// <summary>
    /// This toast is built like the update toast, but every path sits under Game, and a scrollable
    /// list of pending files is placed between the message and the buttons. It shows while
    /// Game.IsPromptVisible is true.
    /// </summary>
    private Border BuildGamePromptToast()
    {
        var title = new TextBlock { FontWeight = FontWeight.Bold, VerticalAlignment = VerticalAlignment.Center };
        Translate(title, TextBlock.TextProperty, "Game_PromptTitle");

        var message = new TextBlock { FontSize = 13, TextWrapping = TextWrapping.Wrap };
        message.Classes.Add("muted");
        message.Bind(TextBlock.TextProperty, new Binding("Game.PromptMessage"));

        var details = new TextBlock { FontSize = 12, TextWrapping = TextWrapping.Wrap };
        details.Classes.Add("subtle");
        details.Bind(TextBlock.TextProperty, new Binding("Game.PendingFilesText"));

        // The height cap keeps a long file list from pushing the toast's buttons off screen. The
        // scroller is hidden when PendingFilesText is null or empty, so it leaves no blank gap.
        var detailsScroller = new ScrollViewer { MaxHeight = 160, Content = details };
        detailsScroller.Bind(IsVisibleProperty, new Binding("Game.PendingFilesText") { Converter = StringConverters.IsNotNullOrEmpty });

        var laterButton = new Button();
        laterButton.Classes.Add("secondary");
        Translate(laterButton, ContentControl.ContentProperty, "Game_PromptLater");
        // This Later runs Game.DismissPromptCommand, a different command from the update toast's
        // Later, even though both share the same label key.
        laterButton.Bind(Button.CommandProperty, new Binding("Game.DismissPromptCommand"));

        var acceptButton = new Button { Padding = new Thickness(18, 9, 18, 9) };
        acceptButton.Classes.Add("primary");
        Translate(acceptButton, ContentControl.ContentProperty, "Game_PromptAccept");
        acceptButton.Bind(Button.CommandProperty, new Binding("Game.AcceptPromptCommand"));

        var toast = new Border
        {
            Child = new StackPanel
            {
                Spacing = 10,
                Children =
                {
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 10,
                        Children =
                        {
                            new PathIcon
                            {
                                Data = Resource<Geometry>("IconDownload"),
                                Width = 20,
                                Height = 20,
                                Foreground = Resource<IBrush>("PrimaryBrush"),
                            },
                            title,
                        },
                    },
                    message,
                    detailsScroller,
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 8,
                        HorizontalAlignment = HorizontalAlignment.Right,
                        Children = { laterButton, acceptButton },
                    },
                },
            },
        };
        toast.Classes.Add("toast");
        toast.Bind(IsVisibleProperty, new Binding("Game.IsPromptVisible"));
        return toast;
    }

    /// <summary>
    /// The selectors and the three right-hand buttons size to their content, and the status column
    /// takes the rest. A long status is therefore trimmed with an ellipsis instead of pushing the
    /// buttons out of view.
    /// </summary>
    private Border BuildFooter()
    {
        var columns = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto,Auto"),
            ColumnSpacing = 12,
        };

        // The item template ignores its arguments and builds a new TextBlock for each item. That
        // TextBlock's binding then resolves against the item the ComboBox gives it.
        var clientBox = new ComboBox
        {
            Width = 220,
            VerticalAlignment = VerticalAlignment.Center,
            ItemTemplate = new FuncDataTemplate<GameClientDto>((_, _) => CreateClientItem()),
        };
        clientBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("Game.Clients"));
        // SelectedItem binds two-way by default. Picking a client writes back to
        // Game.SelectedClient, and changing that property moves the selection.
        clientBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("Game.SelectedClient"));
        clientBox.Bind(IsVisibleProperty, new Binding("Game.HasClientChoice"));
        // Visibility and enablement use separate flags, so the box can be visible but locked while
        // CanChangeClient is false.
        clientBox.Bind(IsEnabledProperty, new Binding("Game.CanChangeClient"));
        Translate(clientBox, ToolTip.TipProperty, "Game_ChooseClient");

        var localeBox = new ComboBox
        {
            Width = 190,
            VerticalAlignment = VerticalAlignment.Center,
            ItemTemplate = new FuncDataTemplate<GameLocaleDto>((_, _) => CreateLocaleItem()),
        };
        // This uses the same wiring as the client picker, against the locale list, the selected
        // locale and the locale flags.
        localeBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("Game.Locales"));
        localeBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("Game.SelectedLocale"));
        localeBox.Bind(IsVisibleProperty, new Binding("Game.HasLocaleChoice"));
        localeBox.Bind(IsEnabledProperty, new Binding("Game.CanChangeLocale"));
        Translate(localeBox, ToolTip.TipProperty, "Game_ChooseLocale");

        var selectors = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 12, 0),
            Children = { clientBox, localeBox },
        };
        // This outer visibility overrides both combo boxes. The selectors are hidden whenever
        // Game.HasChoices is false.
        selectors.Bind(IsVisibleProperty, new Binding("Game.HasChoices"));
        columns.Children.Add(selectors);

        var statusTitle = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            TextTrimming = TextTrimming.CharacterEllipsis,
        };
        statusTitle.Bind(TextBlock.TextProperty, new Binding("Game.StatusText"));

        // The range is 0 to 1, so Game.Progress is read as a fraction: 0.25 fills a quarter of the
        // bar. While IsIndeterminate is true the bar shows an ongoing animation instead of the
        // value.
        var progressBar = new ProgressBar { Height = 6, Minimum = 0, Maximum = 1 };
        progressBar.Bind(RangeBase.ValueProperty, new Binding("Game.Progress"));
        progressBar.Bind(ProgressBar.IsIndeterminateProperty, new Binding("Game.IsIndeterminate"));
        progressBar.Bind(IsVisibleProperty, new Binding("Game.IsProgressVisible"));

        var statusText = new TextBlock { FontSize = 12, TextTrimming = TextTrimming.CharacterEllipsis };
        statusText.Classes.Add("subtle");
        statusText.Bind(TextBlock.TextProperty, new Binding("Game.DetailText"));
        // The tooltip shows the full detail, because the line is cut with an ellipsis.
        statusText.Bind(ToolTip.TipProperty, new Binding("Game.DetailText"));
        // The detail line collapses when DetailText is null or empty, which shrinks the status
        // block to the title and the bar.
        statusText.Bind(IsVisibleProperty, new Binding("Game.DetailText") { Converter = StringConverters.IsNotNullOrEmpty });

        var status = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 6,
            Margin = new Thickness(0, 0, 24, 0),
            Children = { statusTitle, progressBar, statusText },
        };
        // Because this is the star column, the block absorbs width changes. The right margin keeps
        // its trimmed text clear of the details button.
        Grid.SetColumn(status, 1);
        columns.Children.Add(status);

        // The details, verify and primary buttons fill columns 2, 3 and 4, left to right, at the
        // footer's right end.
        var detailsButton = new Button { VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(detailsButton, 2);
        detailsButton.Classes.Add("secondary");
        Translate(detailsButton, ContentControl.ContentProperty, "Game_ShowDetails");
        detailsButton.Bind(Button.CommandProperty, new Binding("Game.ShowDetailsCommand"));
        detailsButton.Bind(IsVisibleProperty, new Binding("Game.CanShowDetails"));
        columns.Children.Add(detailsButton);

        var verifyButton = new Button
        {
            Width = 52,
            Height = 52,
            Content = new PathIcon { Data = Resource<Geometry>("IconRefresh"), Width = 20, Height = 20 },
        };
        Grid.SetColumn(verifyButton, 3);
        verifyButton.Classes.Add("icon");
        verifyButton.Bind(Button.CommandProperty, new Binding("Game.VerifyFilesCommand"));
        Translate(verifyButton, ToolTip.TipProperty, "Game_Verify");
        // When Game.CanVerify is false the button is hidden rather than disabled, so its Auto
        // column takes no width.
        verifyButton.Bind(IsVisibleProperty, new Binding("Game.CanVerify"));
        columns.Children.Add(verifyButton);

        var primaryText = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center,
            FontWeight = FontWeight.Bold,
        };
        primaryText.Bind(TextBlock.TextProperty, new Binding("Game.PrimaryText"));

        // Only the text is bound. The play icon stays the same whatever action PrimaryText
        // describes.
        var primaryButton = new Button
        {
            MinWidth = 220,
            Height = 52,
            FontSize = 18,
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                Children =
                {
                    new PathIcon { Data = Resource<Geometry>("IconPlay"), Width = 20, Height = 20 },
                    primaryText,
                },
            },
        };
        Grid.SetColumn(primaryButton, 4);
        primaryButton.Classes.Add("primary");
        // A Button follows its command's CanExecute, so the primary button is disabled whenever
        // Game.PrimaryCommand reports that it cannot run.
        primaryButton.Bind(Button.CommandProperty, new Binding("Game.PrimaryCommand"));
        columns.Children.Add(primaryButton);

        var footer = new Border
        {
            Background = Resource<IBrush>("CardSolidBrush"),
            BorderBrush = Resource<IBrush>("BorderDarkBrush"),
            BorderThickness = new Thickness(0, 1, 0, 0),
            Padding = new Thickness(28, 14, 28, 14),
            Child = columns,
        };
        // Row 2, the last Auto row, keeps the footer at the bottom at its natural height.
        Grid.SetRow(footer, 2);
        return footer;
    }

    /// <summary>
    /// Builds one header tab. commandPath and activePath are binding paths, not values, and are
    /// resolved against the view's DataContext.
    /// </summary>
    private static Button CreateNavButton(string iconKey, string textKey, string commandPath, string? activePath)
    {
        var button = new Button();
        button.Classes.Add("nav");
        // With an activePath, the "active" style class is present exactly while that path reads
        // true, so styles can mark the current tab. The support entry passes null, so it never
        // gets the class.
        if (activePath is not null)
            button.BindClass("active", new Binding(activePath), null);
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        button.VerticalAlignment = VerticalAlignment.Stretch;

        var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        Translate(text, TextBlock.TextProperty, textKey);

        // The icon has no explicit size here, so its size comes from styles or from PathIcon's own
        // defaults.
        button.Content = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 7,
            Children =
            {
                new PathIcon { Data = Resource<Geometry>(iconKey) },
                text,
            },
        };
        return button;
    }

    /// <summary>
    /// The client picker's entry: the client's name.
    /// </summary>
    private static Control CreateClientItem()
    {
        var text = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        // The path resolves against the GameClientDto item that the ComboBox sets as DataContext.
        // nameof ties the path to the property name at compile time.
        text.Bind(TextBlock.TextProperty, new Binding(nameof(GameClientDto.Name)));
        return text;
    }

    /// <summary>
    /// The locale picker's entry: the locale's name.
    /// </summary>
    private static Control CreateLocaleItem()
    {
        var text = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        // This works the same as the client entry but reads GameLocaleDto.Name.
        text.Bind(TextBlock.TextProperty, new Binding(nameof(GameLocaleDto.Name)));
        return text;
    }

    /// <summary>
    /// Looks the key up through the application's resources when called and casts the result. No
    /// running application, a missing key, or a value of another type all give null. Values are
    /// read once, so replacing a resource later does not update controls built here.
    /// </summary>
    private static T? Resource<T>(string key) where T : class
        => Application.Current?.FindResource(key) as T;

    /// <summary>
    /// Applies a localized value by key by using the markup extension directly from code. If
    /// ProvideValue returns a binding it is bound, so the text can change while the view is alive.
    /// Any other value is set once as a plain value.
    /// </summary>
    private static void Translate(AvaloniaObject target, AvaloniaProperty property, string key)
    {
        // There is no XAML context here, so an empty service provider is passed, and ProvideValue
        // gets null for every service it asks for.
        var value = new TrExtension(key).ProvideValue(EmptyServiceProvider.Instance);
        if (value is IBinding binding)
            target.Bind(property, binding);
        else
            target.SetValue(property, value);
    }

    /// <summary>
    /// A stateless IServiceProvider that answers null for every service type; one shared instance
    /// is enough because it holds no data.
    /// </summary>
    private sealed class EmptyServiceProvider : IServiceProvider
    {
        public static readonly EmptyServiceProvider Instance = new();

        public object? GetService(Type serviceType) => null;
    }
}
