/*
 * Maps each API error kind to a localized, user-facing message. Validation and unknown errors
 * prefer the server's first message when one is present.
 */
using Launcher.App.Localization;
using Launcher.Core.Api;

namespace Launcher.App.ViewModels;

/// <summary>
/// Convierte un <see cref="ApiException"/> en un mensaje legible para el usuario.
/// </summary>
public static class ErrorMessages
{
    public static string For(ApiException exception)
    {
        var localizer = Localizer.Instance;
        return exception.Kind switch
        {
            ApiErrorKind.Validation or ApiErrorKind.Unknown => exception.FirstMessage ?? localizer["Error_Unexpected"],
            ApiErrorKind.TooManyRequests => localizer.Format(
                "Error_TooManyRequests",
                (int)(exception.RetryAfter?.TotalSeconds ?? 60)),
            ApiErrorKind.Network => localizer["Error_Network"],
            ApiErrorKind.Server => localizer["Error_Server"],
            ApiErrorKind.NotFound => localizer["Error_NotFound"],
            ApiErrorKind.Unauthorized => localizer["Login_SessionExpired"],
            _ => localizer["Error_Unexpected"],
        };
    }
}
