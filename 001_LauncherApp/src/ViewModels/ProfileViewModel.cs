using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.Core.Api;
using Launcher.Core.Auth;
using Launcher.Core.News;
using Launcher.App.Localization;
using Launcher.App.Services;

namespace Launcher.App.ViewModels;

/// <summary>
/// Owns the data, validation and API-call logic of the account page.
///
/// The page has three sections: name+email (plus <c>current_password</c>
/// when the email changes), the avatar picture, and the change-password form
/// (current password, new password, confirmation).
/// Inline errors use the server's validation keys:
/// name/email/current_password for profile, avatar for the picture, and
/// current_password/password for the change-password form.
/// </summary>
public sealed partial class ProfileViewModel : ViewModelBase
{
    /// <summary>The avatar size limit (4096 kilobytes).</summary>
    public const long MaxAvatarBytes = 4_096L * 1024;

    private readonly ILauncherApiClient _api;
    private readonly ISessionService _session;
    private readonly IImageCache _imageCache;
    private readonly IImagePicker _imagePicker;
    private readonly INavigator _navigator;

    /// <summary>What the server currently has, so Save can tell an email
    /// change (which needs <c>current_password</c>) from a plain name edit.</summary>
    private string _savedEmail;

    /// <summary>The user's avatar.</summary>
    [ObservableProperty]
    private Bitmap? _avatar;

    /// <summary>Inline error under the avatar picker (validation key <c>avatar</c>).</summary>
    [ObservableProperty]
    private string? _avatarError;

    /// <summary>Inline success notice under the avatar picker.</summary>
    [ObservableProperty]
    private string? _avatarMessage;

    /// <summary>Display name; updates Save's enabled state on every keystroke.</summary>
    [NotifyCanExecuteChangedFor(nameof(SaveProfileCommand))]
    [ObservableProperty]
    private string _name;

    /// <summary>Email; updates Save's enabled state on every keystroke.</summary>
    [NotifyCanExecuteChangedFor(nameof(SaveProfileCommand))]
    [NotifyPropertyChangedFor(nameof(IsChangingEmail))]
    [ObservableProperty]
    private string _email;

    /// <summary>Verification badge state of the saved email.</summary>
    [ObservableProperty]
    private bool _isEmailVerified;

    /// <summary>Inline error under the name field.</summary>
    [ObservableProperty]
    private string? _nameError;

    /// <summary>Inline error under the email field.</summary>
    [ObservableProperty]
    private string? _emailError;

    /// <summary>Inline error under the confirm-password field.</summary>
    [ObservableProperty]
    private string? _emailPasswordError;

    /// <summary>General (non-field) error for the profile form.</summary>
    [ObservableProperty]
    private string? _profileError;

    /// <summary>Success notice for the profile form (saved, email change
    /// requested, or email changed and awaiting verification).</summary>
    [ObservableProperty]
    private string? _profileMessage;

    /// <summary>Confirm-password field for email changes.</summary>
    [ObservableProperty]
    private string _emailPassword = string.Empty;

    /// <summary>Inline error under the current-password field.</summary>
    [ObservableProperty]
    private string? _currentPasswordError;

    /// <summary>Inline error under the new-password field.</summary>
    [ObservableProperty]
    private string? _newPasswordError;

    /// <summary>General (non-field) error for the password form.</summary>
    [ObservableProperty]
    private string? _passwordError;

    /// <summary>Success notice for the password form.</summary>
    [ObservableProperty]
    private string? _passwordMessage;

    /// <summary>Current password for the change-password form.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ChangePasswordCommand))]
    private string _currentPassword = string.Empty;

    /// <summary>New password; together with the other two fields being filled, enables Change Password.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ChangePasswordCommand))]
    private string _newPassword = string.Empty;

    /// <summary>Confirmation of the new password.</summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ChangePasswordCommand))]
    private string _confirmPassword = string.Empty;

    public ProfileViewModel(
        ILauncherApiClient api,
        ISessionService session,
        IImageCache imageCache,
        IImagePicker imagePicker,
        INavigator navigator)
    {
        _api = api;
        _session = session;
        _imageCache = imageCache;
        _imagePicker = imagePicker;
        _navigator = navigator;

        var user = session.CurrentUser;
        _name = user?.Name ?? string.Empty;
        _email = user?.Email ?? string.Empty;
        _savedEmail = _email;
        _isEmailVerified = user?.EmailVerified ?? false;

        // Fire-and-forget: the constructor cannot await, so the avatar appears once the fetch
        // completes; a null URL goes straight to the loader.
        _ = LoadAvatarAsync(user?.AvatarUrl);
    }

    /// <summary>Read-only display name (the nickname, else the name) of the signed-in user.</summary>
    public string? Nickname => _session.CurrentUser?.DisplayName;

    /// <summary>True when the Email box holds a different address than the saved one.</summary>
    public bool IsChangingEmail =>
        !string.Equals(Email.Trim(), _savedEmail, StringComparison.OrdinalIgnoreCase);

    private bool CanSaveProfile()
        => !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Email);

    /// <summary>
    /// Saves name+email and applies the returned user to the session.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanSaveProfile))]
    private async Task SaveProfileAsync()
    {
        // All profile errors and notices are cleared first so a stale field error from an earlier
        // attempt never sits beside a new result.
        ProfileMessage = ProfileError = NameError = EmailError = EmailPasswordError = null;
        // Captured before the await, because edits to Email while the request is in flight would
        // otherwise change which message and password rule apply to this save.
        var emailChanged = IsChangingEmail;
        // Trimmed + lowercased before sending, so the reply can be compared
        // with the address that was asked for.
        var requestedEmail = Email.Trim().ToLowerInvariant();
        try
        {
            var user = await _api.UpdateProfileAsync(
                Name.Trim(), requestedEmail,
                emailChanged ? EmailPassword : null);
            _session.UpdateCurrentUser(user);
            OnPropertyChanged(nameof(Nickname));

            // Keeps Save's email-change check in step with what the server actually stored, not
            // what was typed, so a pending change (server still reporting the old address) leaves
            // IsChangingEmail true and the password field still required.
            _savedEmail = user.Email;
            OnPropertyChanged(nameof(IsChangingEmail));
            // Falls back to the typed name when the server returns none, so the field is never
            // blanked by a partial reply.
            Name = user.Name ?? Name;
            Email = user.Email;
            EmailPassword = string.Empty;
            IsEmailVerified = user.EmailVerified;
            // Four outcomes: no email change gives Profile_Saved; a reply email differing from the
            // requested one (case-insensitive) means the change awaits confirmation; a matching
            // but unverified email means it changed and needs verification; a matching verified
            // email counts as a plain save.
            ProfileMessage = !emailChanged
                ? Localizer.Instance["Profile_Saved"]
                : !string.Equals(user.Email, requestedEmail, StringComparison.OrdinalIgnoreCase)
                    ? Localizer.Instance["Profile_EmailChangeRequested"]
                    : !user.EmailVerified
                        ? Localizer.Instance["Profile_EmailChanged"]
                        : Localizer.Instance["Profile_Saved"];
        }
        catch (ApiException exception) when (exception.Kind == ApiErrorKind.Validation)
        {
            NameError = FieldError(exception, "name");
            EmailError = FieldError(exception, "email");
            EmailPasswordError = FieldError(exception, "current_password");
            // Show the general message only when no field error covers it.
            ProfileError = (NameError ?? EmailError ?? EmailPasswordError) == null
                ? exception.FirstMessage : null;
        }
        catch (ApiException exception)
        {
            ProfileError = ErrorMessages.For(exception);
        }
    }

    /// <summary>
    /// Picks a replacement avatar and uploads it. The 4096 KB ceiling
    /// is checked both before and after reading the file.
    /// </summary>
    [RelayCommand]
    private async Task ChangeAvatarAsync()
    {
        AvatarError = AvatarMessage = null;
        var picked = await _imagePicker.PickAsync();
        if (picked is null)
        {
            return; // dialog cancelled — nothing changed
        }
        // The extension must be a key of ImagePicker.ContentTypes; a file with no extension gives
        // an empty extension and is rejected unless that map has an entry for it.
        if (!ImagePicker.ContentTypes.ContainsKey(Path.GetExtension(picked.FileName)))
        {
            AvatarError = Localizer.Instance["Profile_AvatarInvalidType"];
            return;
        }
        if (picked.Size > MaxAvatarBytes)
        {
            AvatarError = Localizer.Instance["Profile_AvatarTooLarge"];
            return;
        }

        try
        {
            // The picker's reported Size can differ from what is actually read, so the 4096 KB
            // limit (4,194,304 bytes) is checked again on the real byte count before uploading.
            var bytes = await picked.ReadAsync();
            if (bytes.Length > MaxAvatarBytes)
            {
                AvatarError = Localizer.Instance["Profile_AvatarTooLarge"];
                return;
            }
            var user = await _api.UploadAvatarAsync(bytes, picked.FileName, picked.ContentType);
            _session.UpdateCurrentUser(user);
            // Session is updated before the image loads so the new URL is recorded even if the
            // bitmap fetch fails and the old picture stays.
            await LoadAvatarAsync(user.AvatarUrl);
            AvatarMessage = Localizer.Instance["Profile_AvatarUpdated"];
        }
        catch (ApiException exception) when (exception.Kind == ApiErrorKind.Validation)
        {
            // A validation error not keyed to avatar still shows its first message here, since the
            // picker has no other error slot.
            AvatarError = FieldError(exception, "avatar") ?? exception.FirstMessage;
        }
        catch (ApiException exception)
        {
            AvatarError = ErrorMessages.For(exception);
        }
        catch (IOException)
        {
            // Read failures from the picked file end up here as a generic error instead of
            // escaping the command.
            AvatarError = Localizer.Instance["Error_Unexpected"];
        }
    }

    /// <summary>
    /// IsNullOrEmpty, not whitespace: a password made only of spaces still counts as filled.
    /// </summary>
    private bool CanChangePassword()
        => !string.IsNullOrEmpty(CurrentPassword)
           && !string.IsNullOrEmpty(NewPassword)
           && !string.IsNullOrEmpty(ConfirmPassword);

    /// <summary>
    /// Sends the current password, the new password and its confirmation.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanChangePassword))]
    private async Task ChangePasswordAsync()
    {
        PasswordMessage = PasswordError = CurrentPasswordError = NewPasswordError = null;
        // Mismatch is caught locally with ordinal comparison and no request is sent; both fields
        // keep their text for correction.
        if (NewPassword != ConfirmPassword)
        {
            NewPasswordError = Localizer.Instance["Profile_PasswordMismatch"];
            return;
        }

        try
        {
            // The confirmation is sent as well, so the server can repeat its own match check.
            await _api.ChangePasswordAsync(CurrentPassword, NewPassword, ConfirmPassword);
            // Fields are cleared only on success; after any error the user's input stays in place.
            ConfirmPassword = NewPassword = CurrentPassword = string.Empty;
            PasswordMessage = Localizer.Instance["Profile_PasswordChanged"];
        }
        catch (ApiException exception) when (exception.Kind == ApiErrorKind.Validation)
        {
            // current_password here is keyed separately from the profile form's use of the same
            // key, so each form shows it under its own field.
            CurrentPasswordError = FieldError(exception, "current_password");
            NewPasswordError = FieldError(exception, "password");
            // Show the general message only when no field error covers it.
            PasswordError = CurrentPasswordError == null && NewPasswordError == null
                ? exception.FirstMessage : null;
        }
        catch (ApiException exception)
        {
            PasswordError = ErrorMessages.For(exception);
        }
    }

    /// <summary>Hands control back to the navigator.</summary>
    [RelayCommand]
    private void Close() => _navigator.ShowProfile();

    /// <summary>Loads <paramref name="url"/> through <see cref="IImageCache"/>,
    /// keeping the previous avatar if the fetch fails.</summary>
    private async Task LoadAvatarAsync(string? url)
        => Avatar = await BitmapLoader.LoadAsync(_imageCache, url) ?? Avatar;

    /// <summary>
    /// Only the first message for a field is shown; a missing key yields null, which the callers
    /// treat as "no error for this field".
    /// </summary>
    private static string? FieldError(ApiException exception, string field)
        => exception.ValidationErrors.TryGetValue(field, out var errors)
            ? errors.FirstOrDefault()
            : null;
}
