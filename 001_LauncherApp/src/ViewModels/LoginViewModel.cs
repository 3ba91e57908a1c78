/*
 * Backs the sign-in form. LoginCommand is enabled only while the fields validate, calls the
 * session service, and on success clears the secrets, applies the user's locale and navigates
 * home. A two-factor error switches the form into code-entry mode: the next attempt sends the
 * code, and editing the email leaves that mode. The other commands open the registration and
 * recovery pages or the settings screen.
 */
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.App.Services;
using Launcher.Core.Api;
using Launcher.Core.Auth;
using Launcher.Core.Settings;
using Microsoft.Extensions.Options;

namespace Launcher.App.ViewModels;

/// <summary>Email + password authentication, its two-factor challenge and the account links.</summary>
public sealed partial class LoginViewModel : ViewModelBase
{
    private readonly ISessionService _session;
    private readonly ISettingsService _settings;
    private readonly INavigator _navigator;
    private readonly IUrlOpener _urlOpener;
    /// <summary>
    /// Holds web.Value as read once in the constructor.
    /// </summary>
    private readonly WebOptions _web;

    /// <summary>
    /// Each property marked with NotifyCanExecuteChangedFor makes LoginCommand re-run CanLogin when
    /// it changes.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private string _email = string.Empty;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private string _password = string.Empty;

    /// <summary>
    /// Starts true only where the session service can remember sessions.
    /// </summary>
    [ObservableProperty]
    private bool _rememberMe;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private bool _isTwoFactorRequired;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
    private string _twoFactorCode = string.Empty;

    /// <summary>
    /// ErrorMessage reports failures and InfoMessage prompts for the code; each login attempt
    /// clears both first.
    /// </summary>
    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private string? _infoMessage;

    public LoginViewModel(
        ISessionService session,
        ISettingsService settings,
        INavigator navigator,
        IUrlOpener urlOpener,
        IOptions<WebOptions> web)
    {
        _session = session;
        _settings = settings;
        _navigator = navigator;
        _urlOpener = urlOpener;
        _web = web.Value;
        RememberMe = session.CanRememberSession;
    }

    /// <summary>Whether a session survives closing the launcher on this device.</summary>
    public bool CanRememberSession => _session.CanRememberSession;

    /// <summary>The entered code with its spaces removed.</summary>
    private string NormalizedCode => TwoFactorCode.Replace(" ", string.Empty, StringComparison.Ordinal).Trim();

    /// <summary>Changing the email abandons a pending two-factor challenge.</summary>
    partial void OnEmailChanged(string value)
    {
        // Only a pending challenge is cancelled, so ordinary typing leaves any messages untouched.
        if (IsTwoFactorRequired)
        {
            CancelTwoFactor();
        }
    }

    /// <summary>
    /// The email must contain a non-space character, while the password only needs to be non-empty.
    /// In two-factor mode the code, once spaces are removed, must be exactly six ASCII digits: "123
    /// 456" becomes "123456" and passes, while "12345a" fails.
    /// </summary>
    private bool CanLogin() =>
        !string.IsNullOrWhiteSpace(Email)
        && !string.IsNullOrEmpty(Password)
        && (!IsTwoFactorRequired || NormalizedCode is { Length: 6 } code && code.All(char.IsAsciiDigit));

    [RelayCommand(CanExecute = nameof(CanLogin))]
    private async Task LoginAsync()
    {
        ErrorMessage = null;
        InfoMessage = null;

        // Stays null on the first attempt; the catch below uses this to tell a missing code from a
        // wrong one.
        var code = IsTwoFactorRequired ? NormalizedCode : null;
        try
        {
            var user = await _session.LoginAsync(Email, Password, RememberMe, code);

            // Clears the password and the two-factor state before navigating home.
            Password = string.Empty;
            ResetTwoFactor();
            _settings.ApplyUserLocale(user.Locale);
            _navigator.NavigateToHome(isOffline: false);
        }
        catch (ApiException ex) when (ex.IsTwoFactorError)
        {
            // Missing code → ask for it. Invalid code → show the message beneath the field.
            var message = ex.FieldMessage("code");
            // Clearing the code disables LoginCommand until six new digits are entered.
            TwoFactorCode = string.Empty;
            IsTwoFactorRequired = true;

            if (code is null)
            {
                InfoMessage = message ?? Localizer.Instance["Login_TwoFactorRequired"];
            }
            else
            {
                ErrorMessage = message ?? Localizer.Instance["Login_TwoFactorInvalid"];
            }
        }
        catch (ApiException ex)
        {
            // Other API failures are turned into text by ErrorMessages.For; exceptions of other
            // types are not caught here.
            ErrorMessage = ErrorMessages.For(ex);
        }
    }

    /// <summary>
    /// Also run when the email changes during a challenge; it clears both messages as well as the
    /// two-factor state.
    /// </summary>
    [RelayCommand]
    private void CancelTwoFactor()
    {
        ResetTwoFactor();
        ErrorMessage = null;
        InfoMessage = null;
    }

    /// <summary>
    /// Leaves the messages alone, unlike CancelTwoFactor, and is used after a successful login.
    /// </summary>
    private void ResetTwoFactor()
    {
        IsTwoFactorRequired = false;
        TwoFactorCode = string.Empty;
    }

    /// <summary>Opens the configured registration page in the browser.</summary>
    [RelayCommand]
    private Task OpenRegisterAsync() => _urlOpener.OpenTrustedAsync(_web.RegisterUrl);

    /// <summary>Opens password recovery in the browser.</summary>
    [RelayCommand]
    private Task OpenRecoverAccountAsync() =>
        _urlOpener.OpenTrustedAsync(new Uri(_web.BaseUrl, _web.RecoverAccountPath).AbsoluteUri);

    [RelayCommand]
    private void OpenSettings() => _navigator.ShowSettings();
}
