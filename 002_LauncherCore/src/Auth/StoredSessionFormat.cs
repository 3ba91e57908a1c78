using System.Globalization;

namespace Launcher.Core.Auth;

/// <summary>
/// The stored session as text: the token on the first line, the expiry (round-trip format) or
/// nothing on the second. Malformed text parses to null, so a damaged store only asks for a new
/// login.
/// </summary>
public static class StoredSessionFormat
{
    public static string Serialize(StoredSession session) =>
        session.Token + "\n" + session.ExpiresAt?.ToString("O", CultureInfo.InvariantCulture);

    public static StoredSession? Parse(string text)
    {
        var lines = text.Split('\n');
        if (lines.Length != 2 || string.IsNullOrWhiteSpace(lines[0]))
        {
            return null;
        }

        if (lines[1].Length == 0)
        {
            return new StoredSession(lines[0], null);
        }

        return DateTimeOffset.TryParseExact(lines[1], "O", CultureInfo.InvariantCulture,
            DateTimeStyles.None, out var expiresAt)
            ? new StoredSession(lines[0], expiresAt)
            : null;
    }
}
