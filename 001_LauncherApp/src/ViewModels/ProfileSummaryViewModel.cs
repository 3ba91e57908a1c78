using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.App.Services;
using Launcher.Core.Api;
using Launcher.Core.Auth;
using Launcher.Core.Localization;
using Launcher.Core.News;
using Microsoft.Extensions.Logging;

namespace Launcher.App.ViewModels;

/// <summary>
/// Resumen compacto del usuario para el panel lateral. Toda la presentación (cadenas
/// localizadas, fechas y nombres de idioma legibles) vive aquí preformateada, de modo que la
/// vista sea solo bindings sin <c>StringFormat</c> ni convertidores.
/// </summary>
public sealed partial class ProfileSummaryViewModel : ViewModelBase
{
    /// <summary>Texto de relleno cuando un dato no está informado.</summary>
    private const string Missing = "—";

    private readonly ILauncherApiClient _api;
    private readonly ISessionService _session;
    private readonly IImageCache _imageCache;
    private readonly INavigator _navigator;
    private readonly ILogger<ProfileSummaryViewModel> _logger;

    public ProfileSummaryViewModel(
        ILauncherApiClient api,
        ISessionService session,
        IImageCache imageCache,
        INavigator navigator,
        ILogger<ProfileSummaryViewModel> logger)
    {
        _api = api;
        _session = session;
        _imageCache = imageCache;
        _navigator = navigator;
        _logger = logger;
        User = session.CurrentUser;
    }

    /// <summary>Avatar ya descargado (o la imagen por defecto); se conserva hasta el cierre.</summary>
    [ObservableProperty]
    public partial Bitmap? Avatar { get; set; }

    /// <summary>
    /// <see langword="true"/> mientras el perfil se refresca en segundo plano y aún no hay
    /// datos frescos. La vista superpone un marcador de carga sin ocultar la información
    /// recordada de la sesión.
    /// </summary>
    [ObservableProperty]
    public partial bool IsRefreshing { get; set; }

    /// <summary>Usuario autenticado mostrado en el resumen.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Nickname), nameof(Name), nameof(Email), nameof(IsEmailVerified),
        nameof(HasGameAccount), nameof(GameAccountText), nameof(LanguageText), nameof(HasMemberSince),
        nameof(MemberSinceText), nameof(HasAddonsCount), nameof(AddonsCountText))]
    public partial UserDto? User { get; set; }

    /// <summary>
    /// Nombre mostrado en grande: el nombre visible del usuario, o el marcador <see cref="Missing"/>.
    /// </summary>
    public string Nickname => User?.DisplayName ?? Missing;

    /// <summary>
    /// Nombre real (campo <c>name</c>); marcador <see cref="Missing"/> si no se ha configurado.
    /// </summary>
    public string Name => !string.IsNullOrWhiteSpace(User?.Name) ? User!.Name! : Missing;

    /// <summary>Correo electrónico, o el marcador <see cref="Missing"/>.</summary>
    public string Email => User?.Email ?? Missing;

    /// <summary>Indica si el correo está verificado.</summary>
    public bool IsEmailVerified => User?.EmailVerified ?? false;

    /// <summary>Si la cuenta está enlazada a la cuenta de juego.</summary>
    public bool HasGameAccount => User?.HasGameAccount ?? false;

    /// <summary>Estado de la cuenta de juego, ya localizado.</summary>
    public string GameAccountText => Localizer.Instance[HasGameAccount
        ? "ProfileSummary_GameAccountLinked"
        : "ProfileSummary_GameAccountMissing"];

    /// <summary>Nombre legible del idioma preferido (<c>es-ES</c> → "Español (España)").</summary>
    public string LanguageText => LanguageName(User?.Locale);

    /// <summary>Si se conoce la fecha de alta.</summary>
    public bool HasMemberSince => User?.MemberSince is not null;

    /// <summary>Fecha de alta ya formateada en fecha larga de la cultura activa.</summary>
    public string MemberSinceText => Formatting.Date(User?.MemberSince, "Format_DateLong");

    /// <summary>Si el usuario tiene addons publicados.</summary>
    public bool HasAddonsCount => User?.AddonsCount > 0;

    /// <summary>Número de addons publicados, con separador de miles de la cultura activa.</summary>
    public string AddonsCountText => (User?.AddonsCount ?? 0).ToString("N0", Localizer.Instance.Culture);

    /// <summary>
    /// Carga el avatar y, si hay sesión iniciada, refresca los datos del perfil con GET /me.
    /// </summary>
    public async Task InitializeAsync()
    {
        // The URL shown from the session is kept so that, after the refresh, the avatar is
        // downloaded again only when the server reports a different URL.
        var seededUrl = User?.AvatarUrl;
        // The first avatar load is not awaited, so the session avatar can appear while GET /me is
        // still running; a later load can overwrite it.
        _ = LoadAvatarAsync(seededUrl);

        // Without a session there is nothing to refresh; the summary keeps whatever the session
        // had, and the avatar load above still runs.
        if (!_session.IsAuthenticated)
        {
            return;
        }

        IsRefreshing = true;
        try
        {
            var fresh = await _api.GetMeAsync();
            // The session is updated before the view model so other screens that read the current
            // user also see the fresh profile.
            _session.UpdateCurrentUser(fresh);
            // Setting User raises change notifications for every derived text property, so the
            // view redraws all fields at once.
            User = fresh;
            if (fresh.AvatarUrl != seededUrl)
            {
                await LoadAvatarAsync(fresh.AvatarUrl);
            }
        }
        catch (ApiException ex)
        {
            // Only ApiException is caught; the data remembered from the session stays on screen.
            // Any other exception escapes after the finally block clears IsRefreshing.
            LogRefreshFailed(_logger, ex.Kind);
        }
        finally
        {
            // Runs on success and failure alike, so the loading marker never stays on.
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    private void EditProfile() => _navigator.EditProfile();

    [RelayCommand]
    private async Task LogoutAsync()
    {
        // The session is closed before navigating, so the login screen never opens while the old
        // user is still signed in.
        await _session.LogoutAsync();
        _navigator.NavigateToLogin(null);
    }

    [RelayCommand]
    private void Close() => _navigator.CloseOverlay();

    private async Task LoadAvatarAsync(string? url)
    {
        var avatar = await BitmapLoader.LoadAsync(_imageCache, url);
        // A failed or empty load keeps the bitmap already shown instead of clearing it, and so
        // does a late load of a picture the profile no longer has.
        if (url == User?.AvatarUrl) Avatar = avatar ?? Avatar;
    }

    /// <summary>
    /// Convierte un código BCP-47 (<c>es-ES</c>) en su nombre legible ("Español (España)").
    /// </summary>
    /// <param name="code">Código BCP-47 o <see langword="null"/>.</param>
    /// <returns>
    /// El nombre legible; si el código está vacío devuelve el marcador <see cref="Missing"/>.
    /// </returns>
    public static string LanguageName(string? code)
    {
        if (string.IsNullOrWhiteSpace(code))
        {
            return Missing;
        }

        // Surrounding spaces are removed so " es-ES " matches the catalogue and the culture lookup
        // the same way as "es-ES".
        var trimmed = code.Trim();

        // Primero el catálogo integrado de idiomas.
        var builtIn = LanguagePackService.BuiltIn
            .FirstOrDefault(language => string.Equals(language.Code, trimmed, StringComparison.OrdinalIgnoreCase));
        // A catalogue entry wins over the culture's native name, so languages the launcher ships
        // use the catalogue's own label.
        if (builtIn is not null)
        {
            return builtIn.Name;
        }

        try
        {
            var culture = CultureInfo.GetCultureInfo(trimmed);
            var native = culture.NativeName;
            // The first letter is upper-cased with the culture's own casing rules, because some
            // native names start in lower case; an empty native name falls back to the code.
            return string.IsNullOrEmpty(native)
                ? trimmed
                : char.ToUpper(native[0], culture) + native[1..];
        }
        catch (CultureNotFoundException)
        {
            // An unknown code is shown as written rather than as the missing marker, so the user
            // still sees which language was stored.
            return trimmed;
        }
    }

    [LoggerMessage(Level = LogLevel.Information,
        Message = "No se pudo actualizar el perfil ({Kind}); se muestran los datos de la sesión")]
    private static partial void LogRefreshFailed(ILogger logger, ApiErrorKind kind);
}
