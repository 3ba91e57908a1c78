/*
 * Signs in a two-factor user on the stub server, then drives ProfileViewModel. An email change
 * with a wrong current password is refused with a field error, and one with the right password
 * goes through. A password change whose confirmation differs stops with a mismatch error.
 */
using Avalonia.Headless.XUnit;
using Launcher.App.Localization;
using Launcher.App.ViewModels;
using Launcher.Core.Auth;
using Microsoft.Extensions.DependencyInjection;

namespace Launcher.Tests;

[Collection(StubCollection.Name)]
public class ProfileTests(StubServerFixture stub)
{
    [AvaloniaFact]
    public async Task An_email_change_needs_the_current_password_and_a_mismatched_confirmation_is_not_sent()
    {
        using var services = stub.Launcher();
        var session = services.GetRequiredService<ISessionService>();
        // The last argument is the two-factor code this account needs.
        await session.LoginAsync("bruno@example.test", "bruno-pass-1", rememberMe: false, "314159");
        var profile = services.GetRequiredService<ProfileViewModel>();

        profile.Email = "bruno.new@example.test";
        profile.EmailPassword = "wrong";
        await profile.SaveProfileCommand.ExecuteAsync(null);
        Assert.False(string.IsNullOrEmpty(profile.EmailPasswordError));
        // The session's user keeps the old address after the refused save.
        Assert.Equal("bruno@example.test", session.CurrentUser!.Email);

        profile.EmailPassword = "bruno-pass-1";
        await profile.SaveProfileCommand.ExecuteAsync(null);
        Assert.Null(profile.EmailPasswordError);
        Assert.Equal("bruno.new@example.test", session.CurrentUser!.Email);

        // A wrong current password too: had the form been sent, the server would flag it.
        profile.CurrentPassword = "wrong";
        profile.NewPassword = "bruno-pass-2";
        profile.ConfirmPassword = "bruno-pass-3";
        await profile.ChangePasswordCommand.ExecuteAsync(null);
        Assert.Equal(Localizer.Instance["Profile_PasswordMismatch"], profile.NewPasswordError);
        // The absence of a current-password error shows the mismatch stopped the form before any
        // request.
        Assert.Null(profile.CurrentPasswordError);

        // Bruno's address back, for the other tests that sign him in.
        profile.Email = "bruno@example.test";
        profile.EmailPassword = "bruno-pass-1";
        await profile.SaveProfileCommand.ExecuteAsync(null);
        Assert.Equal("bruno@example.test", session.CurrentUser!.Email);
    }
}
