/*
 * Immutable records for login, profile-update and password-change request bodies, the login result
 * with its user, a generic wrapper around a Data value and a category with slug; only UserDto
 * fixes its JSON names.
 */
using System.Text.Json.Serialization;

namespace Launcher.Core.Api;

public sealed record LoginRequestDto(string Email, string Password, string DeviceName, string? Code = null);

public sealed record LoginResponseDto(
    string Token,
    string TokenType,
    DateTimeOffset? ExpiresAt,
    UserDto User);

/// <summary>
/// Each property maps to an explicit snake_case JSON name, so renaming a parameter leaves the wire
/// format unchanged.
/// </summary>
public sealed record UserDto(
    [property: JsonPropertyName("id")] long Id,
    [property: JsonPropertyName("name")] string Name,
    [property: JsonPropertyName("nickname")] string Nickname,
    [property: JsonPropertyName("email")] string Email,
    [property: JsonPropertyName("avatar_url")] string? AvatarUrl,
    [property: JsonPropertyName("locale")] string Locale,
    [property: JsonPropertyName("email_verified")] bool EmailVerified,
    [property: JsonPropertyName("has_game_account")] bool HasGameAccount,
    [property: JsonPropertyName("member_since")] DateTimeOffset? MemberSince = null,
    [property: JsonPropertyName("addons_count")] int? AddonsCount = null)
{
    /// <summary>
    /// Falls back when Nickname is null or whitespace: Nickname "  " with Name "Ann" gives "Ann";
    /// Email is used only if Name is null.
    /// </summary>
    public string DisplayName => string.IsNullOrWhiteSpace(Nickname) ? Name ?? Email : Nickname;
}

public sealed record UpdateProfileRequestDto(string Name, string Email, string? CurrentPassword);

public sealed record ChangePasswordRequestDto(string CurrentPassword, string Password, string PasswordConfirmation);

public sealed record DataEnvelope<T>(T Data);

public sealed record NewsCategoryDto(long Id, string Slug, string Name);
