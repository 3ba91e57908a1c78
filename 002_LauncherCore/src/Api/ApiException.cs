using System.Net;

namespace Launcher.Core.Api;

/// <summary>
/// A failed API call. Kind tells the failures apart; a 422 carries its field errors and a 429 the
/// wait the server asked for.
/// </summary>
public sealed class ApiException : Exception
{
    public ApiException(ApiErrorKind kind, string? message = null, HttpStatusCode? statusCode = null,
        Exception? innerException = null)
        : base(message ?? kind.ToString(), innerException)
    {
        Kind = kind;
        StatusCode = statusCode;
        ServerMessage = message;
    }

    public ApiErrorKind Kind { get; }

    public HttpStatusCode? StatusCode { get; }

    /// <summary>
    /// The message the server sent, if any; Message falls back to the kind's name.
    /// </summary>
    public string? ServerMessage { get; }

    /// <summary>
    /// Field name (snake_case, as the server sends it) to its messages. Empty unless the server
    /// sent field errors.
    /// </summary>
    public IReadOnlyDictionary<string, string[]> ValidationErrors { get; init; } = new Dictionary<string, string[]>();

    public TimeSpan? RetryAfter { get; init; }

    /// <summary>
    /// The first field error, else the server's message.
    /// </summary>
    public string? FirstMessage =>
        ValidationErrors.Values.SelectMany(messages => messages).FirstOrDefault() ?? ServerMessage;

    /// <summary>
    /// The server asks for the second factor by rejecting the login with an error on "code".
    /// </summary>
    public bool IsTwoFactorError => Kind == ApiErrorKind.Validation && ValidationErrors.ContainsKey("code");

    public string? FieldMessage(string field) =>
        ValidationErrors.TryGetValue(field, out var messages) ? messages.FirstOrDefault() : null;
}
