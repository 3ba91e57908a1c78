/*
 * Contracts between the launcher and its web API: a client interface with one asynchronous call
 * per endpoint, the providers it reads the access token and the language from, and an enum for
 * classifying failures. Every client method accepts a cancellation token that defaults to none.
 */
namespace Launcher.Core.Api;

/// <summary>
/// Failure categories for an API call, ranging from transport problems (Network) through
/// status-like kinds to unreadable payloads (InvalidResponse), with Cancelled kept as its own kind.
/// </summary>
public enum ApiErrorKind
{
    Network,
    Unauthorized,
    Forbidden,
    NotFound,
    Validation,
    TooManyRequests,
    Server,
    InvalidResponse,
    Unknown,
    Cancelled,
}

/// <summary>
/// AccessToken may be null. OnUnauthorized takes nothing and returns nothing, so it only signals
/// back to the token's owner.
/// </summary>
public interface IAccessTokenProvider
{
    string? AccessToken { get; }

    void OnUnauthorized();
}

/// <summary>
/// ISettingsService extends this.
/// </summary>
public interface ILanguageProvider
{
    string Language { get; }
}

public interface ILauncherApiClient
{
    Task<LoginResponseDto> LoginAsync(string email, string password, string deviceName, string? twoFactorCode = null,
        CancellationToken cancellationToken = default);

    Task LogoutAsync(CancellationToken cancellationToken = default);

    Task<UserDto> GetMeAsync(CancellationToken cancellationToken = default);

    Task<UserDto> UpdateProfileAsync(string name, string email, string? currentPassword,
        CancellationToken cancellationToken = default);

    Task<UserDto> UploadAvatarAsync(byte[] content, string fileName, string contentType,
        CancellationToken cancellationToken = default);

    Task ChangePasswordAsync(string currentPassword, string newPassword, string confirmation,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes an optional entity tag from an earlier response and wraps the page in
    /// ConditionalResponse rather than returning it bare. GetHomeAsync follows the same pattern.
    /// </summary>
    Task<ConditionalResponse<NewsPageDto>> GetNewsAsync(NewsQuery query, string? etag = null,
        CancellationToken cancellationToken = default);

    Task<NewsItemDto> GetNewsDetailAsync(string slug, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<NewsCategoryDto>> GetNewsCategoriesAsync(CancellationToken cancellationToken = default);

    Task<LauncherVersionDto> GetLauncherVersionAsync(CancellationToken cancellationToken = default);

    Task<ConditionalResponse<HomeDto>> GetHomeAsync(string? etag = null, CancellationToken cancellationToken = default);

    Task<AddonHighlightsDto> GetAddonHighlightsAsync(CancellationToken cancellationToken = default);

    Task<AddonPageDto> GetAddonsAsync(AddonQuery query, CancellationToken cancellationToken = default);

    Task<AddonDto> GetAddonAsync(string slug, CancellationToken cancellationToken = default);

    /// <summary>
    /// The AddonDownloadDto returned here is the input IAddonInstaller.InstallAsync takes, so this
    /// call comes before an install.
    /// </summary>
    Task<AddonDownloadDto> PrepareAddonDownloadAsync(string slug, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<DownloadNodeDto>> GetDownloadNodesAsync(CancellationToken cancellationToken = default);

    Task<IReadOnlyList<GameClientDto>> GetGameClientsAsync(CancellationToken cancellationToken = default);

    Task<GameManifestDto> GetGameManifestAsync(string? clientSlug = null, CancellationToken cancellationToken = default);

    Task<IReadOnlyList<LanguageDto>> GetLanguagesAsync(CancellationToken cancellationToken = default);

    Task<LanguagePackDto> GetLanguagePackAsync(string code, CancellationToken cancellationToken = default);
}
