/*
 * Wraps the launcher's REST API behind typed async methods for login, profile, news, home, addons,
 * game files and languages. Every public method builds its request with CreateRequest, which adds
 * the JSON and language headers and, for protected endpoints, a bearer token. The request then
 * goes through SendRawAsync, EnsureSuccessAsync checks the status, and ReadAsync deserializes the
 * body using source-generated metadata from Json. Network errors, non-success statuses and
 * malformed JSON are turned into ApiException with an ApiErrorKind. A 401 on a request that
 * carried a token is reported to the token provider through OnUnauthorized. News and home support
 * ETag-based conditional fetches.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Microsoft.Extensions.Logging;

namespace Launcher.Core.Api;

public sealed partial class LauncherApiClient : ILauncherApiClient
{
    /// <summary>
    /// Source-generated serializer context. Each call passes its JsonTypeInfo, for example
    /// Json.LoginResponseDto, so serialization uses precomputed metadata instead of reflection.
    /// </summary>
    private static readonly LauncherJsonContext Json = LauncherJsonContext.Default;

    /// <summary>
    /// Sends every request. All request URLs are relative, so this client needs a BaseAddress for
    /// them to resolve against.
    /// </summary>
    private HttpClient _httpClient;

    /// <summary>
    /// Supplies the bearer token that is read on each authenticated request. It is notified through
    /// OnUnauthorized when a token-carrying request gets a 401.
    /// </summary>
    private IAccessTokenProvider _tokenProvider;

    /// <summary>
    /// Its Language value is sent as Accept-Language. It is read again for each request, so a
    /// language change applies to the next call.
    /// </summary>
    private ILanguageProvider _languageProvider;

    private ILogger<LauncherApiClient> _logger;

    public LauncherApiClient(HttpClient httpClient, IAccessTokenProvider tokenProvider, ILanguageProvider languageProvider, ILogger<LauncherApiClient> logger)
    {
        _httpClient = httpClient;
        _tokenProvider = tokenProvider;
        _languageProvider = languageProvider;
        _logger = logger;
    }

    /// <summary>
    /// Posts the credentials without a bearer token and returns the login response as sent, not
    /// wrapped in a data envelope.
    /// </summary>
    public async Task<LoginResponseDto> LoginAsync(string email, string password, string deviceName, string twoFactorCode = null, CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Post, "auth/login", false);
        try
        {
            // A blank or whitespace-only two-factor code is sent as null, and any other code is
            // trimmed, so " 123456 " goes out as "123456".
            string code = (string.IsNullOrWhiteSpace(twoFactorCode) ? null : twoFactorCode.Trim());
            request.Content = JsonContent.Create<LoginRequestDto>(new LoginRequestDto(email, password, deviceName, code), Json.LoginRequestDto);
            return await SendAsync<LoginResponseDto>(request, Json.LoginResponseDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }
        finally
        {
            // Each method disposes its request here, after the response has been fully handled,
            // whether the call succeeded or threw.
            request?.Dispose();
        }
    }

    /// <summary>
    /// Requires a token. Only the status matters, so the response body is never deserialized on
    /// success.
    /// </summary>
    public async Task LogoutAsync(CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Post, "auth/logout", true);
        try
        {
            HttpResponseMessage response = await SendRawAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                // Throws ApiException for any non-success status. A 401 here also triggers
                // OnUnauthorized, because this request carried a token.
                await EnsureSuccessAsync(response, request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
            finally
            {
                response?.Dispose();
            }
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Fetches the signed-in user. When no token is held, CreateRequest throws Unauthorized before
    /// any network call is made.
    /// </summary>
    public async Task<UserDto> GetMeAsync(CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "me", true);
        try
        {
            // The server wraps this payload in a data envelope, so only its Data is returned.
            return (await SendAsync<DataEnvelope<UserDto>>(request, Json.DataEnvelopeUserDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Sends a PATCH with the name, the email and an optional current password, and returns the
    /// user from the data envelope.
    /// </summary>
    public async Task<UserDto> UpdateProfileAsync(string name, string email, string? currentPassword, CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Patch, "me", true);
        try
        {
            // An empty current password is sent as null rather than as an empty string.
            request.Content = JsonContent.Create<UpdateProfileRequestDto>(new UpdateProfileRequestDto(name, email, string.IsNullOrEmpty(currentPassword) ? null : currentPassword), Json.UpdateProfileRequestDto);
            return (await SendAsync<DataEnvelope<UserDto>>(request, Json.DataEnvelopeUserDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Uploads the avatar bytes as multipart form data and returns the updated user.
    /// </summary>
    public async Task<UserDto> UploadAvatarAsync(byte[] content, string fileName, string contentType, CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Post, "me/avatar", true);
        try
        {
            ByteArrayContent avatar = new ByteArrayContent(content);
            avatar.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            // Builds a single part named "avatar" that carries fileName and the caller's content
            // type. Disposing the request in finally also disposes this content and the byte part
            // inside it.
            request.Content = new MultipartFormDataContent
            {
                {
                    avatar,
                    "avatar",
                    fileName
                }
            };
            return (await SendAsync<DataEnvelope<UserDto>>(request, Json.DataEnvelopeUserDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Like LogoutAsync, this checks only the status and reads no body on success. On a 422, the
    /// field errors surface through ApiException.ValidationErrors.
    /// </summary>
    public async Task ChangePasswordAsync(string currentPassword, string newPassword, string confirmation, CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Put, "me/password", true);
        try
        {
            request.Content = JsonContent.Create<ChangePasswordRequestDto>(new ChangePasswordRequestDto(currentPassword, newPassword, confirmation), Json.ChangePasswordRequestDto);
            HttpResponseMessage response = await SendRawAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                await EnsureSuccessAsync(response, request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
            finally
            {
                response?.Dispose();
            }
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Fetches one page of news without a token, optionally as a conditional GET.
    /// </summary>
    public async Task<ConditionalResponse<NewsPageDto>> GetNewsAsync(NewsQuery query, string etag = null, CancellationToken cancellationToken = default)
    {
        // Numbers are formatted with the invariant culture. Page 2, PerPage 20, Category "pc
        // tools" and Featured true give news?page=2&per_page=20&category=pc%20tools&featured=1.
        List<string> parameters = new List<string>
        {
            "page=" + query.Page.ToString(CultureInfo.InvariantCulture),
            "per_page=" + query.PerPage.ToString(CultureInfo.InvariantCulture)
        };
        if (!string.IsNullOrEmpty(query.Category))
        {
            parameters.Add("category=" + Uri.EscapeDataString(query.Category));
        }
        // A null Featured leaves the filter out entirely, while false is sent as featured=0.
        if (query.Featured is bool featured)
        {
            parameters.Add("featured=" + (featured ? "1" : "0"));
        }
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "news?" + string.Join('&', parameters), false);
        try
        {
            // An etag that fails to parse is ignored, and the request goes out unconditionally.
            if (!string.IsNullOrEmpty(etag) && EntityTagHeaderValue.TryParse(etag, out EntityTagHeaderValue parsed))
            {
                request.Headers.IfNoneMatch.Add(parsed);
            }
            HttpResponseMessage response = await SendRawAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                // A 304 carries no body. The caller's own etag is returned with no data and the
                // not-modified flag set, so the caller can keep the page it already has.
                if (response.StatusCode == HttpStatusCode.NotModified)
                {
                    return new ConditionalResponse<NewsPageDto>(null, etag, true);
                }
                await EnsureSuccessAsync(response, request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // On success, the new ETag from the response headers is returned, or null if the
                // server sent none.
                return new ConditionalResponse<NewsPageDto>(await ReadAsync<NewsPageDto>(response, Json.NewsPageDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false), response.Headers.ETag?.ToString(), false);
            }
            finally
            {
                response?.Dispose();
            }
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Gets one news item by slug. The slug is URL-escaped, so a character such as / stays inside
    /// one path segment as %2F.
    /// </summary>
    public async Task<NewsItemDto> GetNewsDetailAsync(string slug, CancellationToken cancellationToken = default)
    {
        // A null, empty or whitespace slug throws ArgumentException before any request is built.
        ArgumentException.ThrowIfNullOrWhiteSpace(slug);
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "news/" + Uri.EscapeDataString(slug), false);
        try
        {
            return (await SendAsync<DataEnvelope<NewsItemDto>>(request, Json.DataEnvelopeNewsItemDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Anonymous list of news categories, unwrapped from the data envelope.
    /// </summary>
    public async Task<IReadOnlyList<NewsCategoryDto>> GetNewsCategoriesAsync(CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "news/categories", false);
        try
        {
            return (await SendAsync<DataEnvelope<List<NewsCategoryDto>>>(request, Json.DataEnvelopeListNewsCategoryDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Anonymous version check. The body is parsed directly, with no envelope.
    /// </summary>
    public async Task<LauncherVersionDto> GetLauncherVersionAsync(CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "launcher/version", false);
        try
        {
            return await SendAsync<LauncherVersionDto>(request, Json.LauncherVersionDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Uses the same conditional-GET pattern as GetNewsAsync, without query parameters: a 304
    /// returns the caller's etag and no data.
    /// </summary>
    public async Task<ConditionalResponse<HomeDto>> GetHomeAsync(string etag = null, CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "home", false);
        try
        {
            if (!string.IsNullOrEmpty(etag) && EntityTagHeaderValue.TryParse(etag, out EntityTagHeaderValue parsed))
            {
                request.Headers.IfNoneMatch.Add(parsed);
            }
            HttpResponseMessage response = await SendRawAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                if (response.StatusCode == HttpStatusCode.NotModified)
                {
                    return new ConditionalResponse<HomeDto>(null, etag, true);
                }
                await EnsureSuccessAsync(response, request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                return new ConditionalResponse<HomeDto>(await ReadAsync<HomeDto>(response, Json.HomeDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false), response.Headers.ETag?.ToString(), false);
            }
            finally
            {
                response?.Dispose();
            }
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Anonymous addon highlights, unwrapped from the data envelope.
    /// </summary>
    public async Task<AddonHighlightsDto> GetAddonHighlightsAsync(CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "addons-highlights", false);
        try
        {
            return (await SendAsync<DataEnvelope<AddonHighlightsDto>>(request, Json.DataEnvelopeAddonHighlightsDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Fetches one page of addons without a token. The paged response is parsed directly, without a
    /// data envelope.
    /// </summary>
    public async Task<AddonPageDto> GetAddonsAsync(AddonQuery query, CancellationToken cancellationToken = default)
    {
        List<string> parameters = new List<string>
        {
            "page=" + query.Page.ToString(CultureInfo.InvariantCulture),
            "per_page=" + query.PerPage.ToString(CultureInfo.InvariantCulture)
        };
        // Search is trimmed and left out when blank. Sort is escaped but not trimmed, and is sent
        // whenever it is non-empty.
        if (!string.IsNullOrWhiteSpace(query.Search))
        {
            parameters.Add("search=" + Uri.EscapeDataString(query.Search.Trim()));
        }
        if (!string.IsNullOrEmpty(query.Sort))
        {
            parameters.Add("sort=" + Uri.EscapeDataString(query.Sort));
        }
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "addons?" + string.Join('&', parameters), false);
        try
        {
            return await SendAsync<AddonPageDto>(request, Json.AddonPageDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Gets an addon by slug and sends a token only if one is held, so the call works both signed
    /// in and signed out.
    /// </summary>
    public async Task<AddonDto> GetAddonAsync(string slug, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(slug);
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "addons/" + Uri.EscapeDataString(slug), false);
        try
        {
            // Because this attaches a token when one exists, a 401 on this call also reaches
            // OnUnauthorized in EnsureSuccessAsync.
            AddTokenIfAvailable(request);
            return (await SendAsync<DataEnvelope<AddonDto>>(request, Json.DataEnvelopeAddonDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Requires a token. It posts with no body and returns the download response directly, without
    /// an envelope.
    /// </summary>
    public async Task<AddonDownloadDto> PrepareAddonDownloadAsync(string slug, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(slug);
        HttpRequestMessage request = CreateRequest(HttpMethod.Post, "addons/" + Uri.EscapeDataString(slug) + "/download", true);
        try
        {
            return await SendAsync<AddonDownloadDto>(request, Json.AddonDownloadDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Anonymous list of download nodes, unwrapped from the data envelope.
    /// </summary>
    public async Task<IReadOnlyList<DownloadNodeDto>> GetDownloadNodesAsync(CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "download-nodes", false);
        try
        {
            return (await SendAsync<DataEnvelope<List<DownloadNodeDto>>>(request, Json.DataEnvelopeListDownloadNodeDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    public async Task<IReadOnlyList<GameClientDto>> GetGameClientsAsync(CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "game/clients", false);
        try
        {
            return (await SendAsync<DataEnvelope<List<GameClientDto>>>(request, Json.DataEnvelopeListGameClientDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Requires a token. A null or empty clientSlug selects game/manifest; otherwise the path is
    /// game/clients/{slug}/manifest with the slug escaped.
    /// </summary>
    public async Task<GameManifestDto> GetGameManifestAsync(string clientSlug = null, CancellationToken cancellationToken = default)
    {
        string url = (string.IsNullOrEmpty(clientSlug) ? "game/manifest" : ("game/clients/" + Uri.EscapeDataString(clientSlug) + "/manifest"));
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, url, true);
        try
        {
            return await SendAsync<GameManifestDto>(request, Json.GameManifestDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }
        finally
        {
            request?.Dispose();
        }
    }

    public async Task<IReadOnlyList<LanguageDto>> GetLanguagesAsync(CancellationToken cancellationToken = default)
    {
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "languages", false);
        try
        {
            return (await SendAsync<DataEnvelope<List<LanguageDto>>>(request, Json.DataEnvelopeListLanguageDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Fetches one language pack by code. A blank code throws ArgumentException before any request
    /// is built.
    /// </summary>
    public async Task<LanguagePackDto> GetLanguagePackAsync(string code, CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(code);
        HttpRequestMessage request = CreateRequest(HttpMethod.Get, "languages/" + Uri.EscapeDataString(code), false);
        try
        {
            return (await SendAsync<DataEnvelope<LanguagePackDto>>(request, Json.DataEnvelopeLanguagePackDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Data;
        }
        finally
        {
            request?.Dispose();
        }
    }

    /// <summary>
    /// Builds every request with a relative URL, a JSON Accept header, Accept-Language from the
    /// provider and, when authenticated is true, a bearer token.
    /// </summary>
    private HttpRequestMessage CreateRequest(HttpMethod method, string relativeUrl, bool authenticated)
    {
        HttpRequestMessage request = new HttpRequestMessage(method, relativeUrl);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        request.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(_languageProvider.Language));
        if (authenticated)
        {
            string accessToken = _tokenProvider.AccessToken;
            // A missing token fails fast with Unauthorized. OnUnauthorized is not called here,
            // because no request is sent and EnsureSuccessAsync never runs.
            if (accessToken == null)
            {
                throw new ApiException(ApiErrorKind.Unauthorized);
            }
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }
        return request;
    }

    /// <summary>
    /// Optional-auth variant of the token step: when no token is held, it leaves the request
    /// anonymous instead of throwing.
    /// </summary>
    private void AddTokenIfAvailable(HttpRequestMessage request)
    {
        string accessToken = _tokenProvider.AccessToken;
        if (accessToken != null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }
    }

    /// <summary>
    /// Common path for calls that need a parsed body: send, throw on a non-success status,
    /// deserialize, then dispose the response.
    /// </summary>
    private async Task<T> SendAsync<T>(HttpRequestMessage request, JsonTypeInfo<T> typeInfo, CancellationToken cancellationToken)
    {
        HttpResponseMessage response = await SendRawAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        try
        {
            await EnsureSuccessAsync(response, request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // The read must finish before the finally block disposes the response, because with
            // ResponseHeadersRead the body is still being streamed.
            return await ReadAsync<T>(response, typeInfo, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }
        finally
        {
            response?.Dispose();
        }
    }

    /// <summary>
    /// Sends the request. Transport failures are logged and rethrown as ApiException with
    /// ApiErrorKind.Network.
    /// </summary>
    private async Task<HttpResponseMessage> SendRawAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        try
        {
            // ResponseHeadersRead returns as soon as the headers arrive, leaving the callers to
            // read the body from the connection afterwards.
            return await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (HttpRequestException exception)
        {
            // Connection-level failures, such as a failed name lookup or a refused connection,
            // arrive as HttpRequestException.
            LogNetworkError(_logger, request.Method, PathOf(request), exception);
            throw new ApiException(ApiErrorKind.Network, null, null, exception);
        }
        catch (Exception exception) when ((exception is TaskCanceledException || exception is TimeoutException) && !cancellationToken.IsCancellationRequested)
        {
            // A cancellation the caller did not request is treated as a timeout and reported as
            // Network. When the caller's token is cancelled, the filter fails and the cancellation
            // propagates unchanged.
            LogNetworkError(_logger, request.Method, PathOf(request), exception);
            throw new ApiException(ApiErrorKind.Network, null, null, exception);
        }
    }

    /// <summary>
    /// Returns at once for a 2xx status. Otherwise it logs the failure, tries to read an error body
    /// and throws an ApiException that describes the failure.
    /// </summary>
    private async Task EnsureSuccessAsync(HttpResponseMessage response, HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (response.IsSuccessStatusCode)
        {
            return;
        }
        HttpStatusCode status = response.StatusCode;
        LogHttpError(_logger, request.Method, PathOf(request), (int)status);
        ApiErrorDto error = null;
        try
        {
            // Reading the error body is best effort. Malformed JSON, an unsupported content type
            // and similar read failures leave error null, and the thrown exception still carries
            // the status.
            error = await response.Content.ReadFromJsonAsync<ApiErrorDto>(Json.ApiErrorDto, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }
        catch (Exception exception) when (exception is JsonException || exception is NotSupportedException || exception is InvalidOperationException)
        {
        }
        // For example, 422 maps to Validation and 429 to TooManyRequests. Any other non-success
        // status, including 400 and all 5xx codes, becomes Server.
        ApiErrorKind kind = status switch
        {
            HttpStatusCode.Unauthorized => ApiErrorKind.Unauthorized,
            HttpStatusCode.Forbidden => ApiErrorKind.Forbidden,
            HttpStatusCode.NotFound => ApiErrorKind.NotFound,
            HttpStatusCode.UnprocessableEntity => ApiErrorKind.Validation,
            HttpStatusCode.TooManyRequests => ApiErrorKind.TooManyRequests,
            _ => ApiErrorKind.Server,
        };
        // Only requests that actually sent a token notify the provider, so a 401 from an anonymous
        // call such as a failed login leaves the token state alone.
        if (kind == ApiErrorKind.Unauthorized && request.Headers.Authorization != null)
        {
            _tokenProvider.OnUnauthorized();
        }
        // ValidationErrors is never null and falls back to an empty dictionary. RetryAfter is set
        // only when Retry-After is given in seconds; the date form yields null.
        throw new ApiException(kind, error?.Message, status)
        {
            ValidationErrors = (error?.Errors ?? new Dictionary<string, string[]>()),
            RetryAfter = response.Headers.RetryAfter?.Delta
        };
    }

    /// <summary>
    /// Deserializes the body with the given metadata. A literal JSON null and malformed JSON both
    /// become InvalidResponse.
    /// </summary>
    private async Task<T> ReadAsync<T>(HttpResponseMessage response, JsonTypeInfo<T> typeInfo, CancellationToken cancellationToken)
    {
        try
        {
            T result = await response.Content.ReadFromJsonAsync(typeInfo, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // A body of JSON null deserializes to null, which the callers cannot use, so it is
            // rejected here.
            if (result == null)
            {
                throw new ApiException(ApiErrorKind.InvalidResponse, null, response.StatusCode);
            }
            return result;
        }
        catch (JsonException exception)
        {
            // Logs the path of the request that produced this response. Exceptions other than
            // JsonException are not caught here and propagate as they are.
            LogInvalidResponse(_logger, response.RequestMessage?.RequestUri?.AbsolutePath, exception);
            throw new ApiException(ApiErrorKind.InvalidResponse, null, response.StatusCode, exception);
        }
    }

    /// <summary>
    /// Returns a path for logging: AbsolutePath, without host or query, for an absolute URI, and
    /// otherwise the relative string as written, which still includes any query.
    /// </summary>
    private static string PathOf(HttpRequestMessage request)
    {
        Uri requestUri = request.RequestUri;
        if (requestUri == null || !requestUri.IsAbsoluteUri)
        {
            return requestUri?.OriginalString;
        }
        return requestUri.AbsolutePath;
    }

    /// <summary>
    /// Source-generated logging: the attribute supplies the level and message template, and the
    /// exception argument is attached to the log entry.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Warning, Message = "Error de red en {Method} {Path}")]
    private static partial void LogNetworkError(ILogger logger, HttpMethod method, string path, Exception exception);

    [LoggerMessage(Level = LogLevel.Error, Message = "Respuesta de la API con formato inesperado en {Path}")]
    private static partial void LogInvalidResponse(ILogger logger, string path, Exception exception);

    /// <summary>
    /// The status is passed as an int so the log shows the numeric code.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Warning, Message = "La API respondió {StatusCode} a {Method} {Path}")]
    private static partial void LogHttpError(ILogger logger, HttpMethod method, string path, int statusCode);
}
