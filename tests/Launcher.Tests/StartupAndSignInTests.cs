/*
 * Covers the launcher's start and sign-in flows through ShellViewModel and the stub server, in
 * Avalonia's headless mode. A first run shows the welcome page, whose settings gear is clicked on
 * a real window. Later starts either restore a remembered session or ask the user to sign in, and
 * an unreachable API opens the main screen offline. Signing in either succeeds, asks for a
 * two-factor code, or shows the server's error.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.VisualTree;
using Launcher.App.ViewModels;
using Launcher.App.Views;
using Launcher.Core.Auth;
using Launcher.Core.Settings;
using Avalonia.Headless.XUnit;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Tests;

[Collection(StubCollection.Name)]
public class StartupAndSignInTests(StubServerFixture stub)
{
    [AvaloniaFact]
    public async Task First_run_shows_the_welcome_and_sign_in_leads_to_the_sign_in_screen()
    {
        using var services = stub.Launcher();
        var shell = services.GetRequiredService<ShellViewModel>();

        await shell.StartAsync();
        // A fresh launcher starts on the welcome page.
        var welcome = Assert.IsType<WelcomeViewModel>(shell.CurrentPage);

        // The gear is clicked where it shows on the window, as a user would.
        var window = new MainWindow { DataContext = shell };
        window.Show();
        // The gear is found as the one button bound to the welcome page's settings command.
        var gear = window.GetVisualDescendants().OfType<Button>().Single(b => b.Command == welcome.OpenSettingsCommand);
        // The button's centre is mapped from its own coordinates into the window's, so the
        // simulated click hits it.
        var point = gear.TranslatePoint(new Point(gear.Bounds.Width / 2, gear.Bounds.Height / 2), window)!.Value;
        window.MouseDown(point, MouseButton.Left);
        window.MouseUp(point, MouseButton.Left);
        var settings = Assert.IsType<SettingsViewModel>(shell.ActiveDialog);
        settings.CancelSettingsCommand.Execute(null);
        // The dialog closes without being awaited, so the test polls until it is gone.
        await TestApi.WaitFor(() => shell.ActiveDialog is null);
        Assert.Same(welcome, shell.CurrentPage);

        welcome.SignInCommand.Execute(null);

        Assert.IsType<LoginViewModel>(shell.CurrentPage);
        // Choosing sign-in also marks the welcome as done in the stored settings.
        Assert.True(services.GetRequiredService<ISettingsService>().Current.WelcomeCompleted);
    }

    [AvaloniaTheory]
    [InlineData(false, typeof(LoginViewModel))]
    [InlineData(true, typeof(MainViewModel))]
    public async Task A_later_start_restores_the_session_or_asks_to_sign_in(bool remembered, Type page)
    {
        // One token store is shared by both launchers, so a remembered sign-in from the first is
        // seen by the second.
        var tokens = new PersistentTokenStore();
        if (remembered)
        {
            using var first = stub.Launcher(tokens: tokens);
            await first.GetRequiredService<ISessionService>().LoginAsync("alice@example.test", "alice-pass-1", rememberMe: true);
        }

        using var services = stub.Launcher(tokens: tokens);
        // Marking the welcome done makes start skip it and go to session restore.
        services.GetRequiredService<ISettingsService>().CompleteWelcome();
        var shell = services.GetRequiredService<ShellViewModel>();

        await shell.StartAsync();

        Assert.IsType(page, shell.CurrentPage);
        Assert.Equal(remembered, services.GetRequiredService<ISessionService>().IsAuthenticated);
    }

    [AvaloniaFact]
    public async Task An_unreachable_api_opens_the_main_screen_offline()
    {
        // This kept token has no expiry, so start has to ask the API, and nothing answers at this
        // root.
        var tokens = new PersistentTokenStore { Session = new StoredSession("kept-token", null) };
        using var services = stub.Launcher(tokens: tokens, apiRoot: new Uri("https://127.0.0.1:9/"));
        services.GetRequiredService<ISettingsService>().CompleteWelcome();
        var shell = services.GetRequiredService<ShellViewModel>();

        await shell.StartAsync();

        var main = Assert.IsType<MainViewModel>(shell.CurrentPage);
        Assert.True(main.IsOffline);

        // The account comes back with a later GET me (the profile summary's refresh): the header follows.
        using var online = stub.Launcher();
        // A second, online launcher signs in only to obtain a full user record.
        var user = await online.GetRequiredService<ISessionService>().LoginAsync("alice@example.test", "alice-pass-1", rememberMe: false);
        var changed = new List<string?>();
        main.PropertyChanged += (_, e) => changed.Add(e.PropertyName);
        // Handing that user to the offline session updates the main page's name and signed-in
        // state through property changes.
        services.GetRequiredService<ISessionService>().UpdateCurrentUser(user);
        await TestApi.WaitFor(() => changed.Contains(nameof(MainViewModel.DisplayName)));
        Assert.True(main.IsAuthenticated);
        Assert.Contains(nameof(MainViewModel.IsAuthenticated), changed);
    }

    [AvaloniaFact]
    public async Task Signing_in_reaches_the_main_screen()
    {
        using var services = stub.Launcher();
        var shell = services.GetRequiredService<ShellViewModel>();
        var login = services.GetRequiredService<LoginViewModel>();
        login.Email = "alice@example.test";
        login.Password = "alice-pass-1";

        await login.LoginCommand.ExecuteAsync(null);

        var main = Assert.IsType<MainViewModel>(shell.CurrentPage);
        Assert.True(main.IsAuthenticated);
        Assert.Null(login.ErrorMessage);
    }

    [AvaloniaFact]
    public async Task The_two_factor_challenge_asks_for_the_code_and_lets_the_right_one_in()
    {
        using var services = stub.Launcher();
        var shell = services.GetRequiredService<ShellViewModel>();
        var login = services.GetRequiredService<LoginViewModel>();
        login.Email = "bruno@example.test";
        login.Password = "bruno-pass-1";

        await login.LoginCommand.ExecuteAsync(null);
        Assert.True(login.IsTwoFactorRequired);
        Assert.NotNull(login.InfoMessage);
        // No page is shown while the code is still pending.
        Assert.Null(shell.CurrentPage);

        // Typed with a space in the middle, the code is still accepted.
        login.TwoFactorCode = "314 159";
        await login.LoginCommand.ExecuteAsync(null);

        Assert.IsType<MainViewModel>(shell.CurrentPage);
    }

    [AvaloniaFact]
    public async Task A_wrong_password_shows_the_servers_message()
    {
        using var services = stub.Launcher();
        var login = services.GetRequiredService<LoginViewModel>();
        login.Email = "alice@example.test";
        login.Password = "wrong";

        await login.LoginCommand.ExecuteAsync(null);

        Assert.False(string.IsNullOrEmpty(login.ErrorMessage));
        // The failed attempt leaves the session signed out.
        Assert.False(services.GetRequiredService<ISessionService>().IsAuthenticated);
    }
}
