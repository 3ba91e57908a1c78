/*
 * Saves, reads and deletes the launcher's session as one item in the desktop keyring, using the
 * freedesktop.org Secret Service over D-Bus, with messages written and read by hand through
 * Tmds.DBus. LoadAsync, SaveAsync and ClearAsync each open a fresh session-bus connection and
 * dispose it when they finish, so no bus state is kept between calls. Items are found by one
 * schema attribute, which CreateItemMessage also writes. Reads and deletes go through
 * FindItemsAsync, which first unlocks any locked matches. Reading or writing a secret needs a
 * "plain" transfer session opened on the same connection. Bus failures make a load return null and
 * a clear only log, while a save passes them to its caller.
 */
using System.Runtime.Versioning;
using System.Text;
using Microsoft.Extensions.Logging;
using Tmds.DBus.Protocol;

namespace Launcher.Core.Auth;

/// <summary>
/// Keeps the session in the desktop keyring through the freedesktop.org Secret Service (D-Bus).
/// Each call opens its own bus connection; the keyring session it opens closes with it.
/// </summary>
[SupportedOSPlatform("linux")]
public sealed partial class SecretServiceTokenStore : ITokenStore
{
    /// <summary>
    /// The well-known bus name and object path of the Secret Service, plus the interface names put
    /// in each method-call header.
    /// </summary>
    private const string Bus = "org.freedesktop.secrets";
    private const string ServicePath = "/org/freedesktop/secrets";
    private const string ServiceInterface = "org.freedesktop.Secret.Service";
    private const string CollectionInterface = "org.freedesktop.Secret.Collection";
    private const string ItemInterface = "org.freedesktop.Secret.Item";
    private const string PromptInterface = "org.freedesktop.Secret.Prompt";
    /// <summary>
    /// "/" is the D-Bus null object path. ReadAlias returns it when the alias names no collection,
    /// and Unlock returns it when no prompt is needed.
    /// </summary>
    private const string NoObject = "/";

    // The one attribute that finds this launcher's session among the keyring's items.
    private const string SchemaAttribute = "xdg:schema";
    /// <summary>
    /// This value must match the one CreateItemMessage writes, or SearchItems will not find saved
    /// sessions. Changing it leaves items already in keyrings unfound.
    /// </summary>
    private const string Schema = "Launcher.Core.Auth.StoredSession";

    /// <summary>
    /// Limits how long IsSupported blocks the calling thread while it waits for the probe.
    /// </summary>
    private static readonly TimeSpan ProbeTimeout = TimeSpan.FromSeconds(2);

    private readonly ILogger<SecretServiceTokenStore> _logger;

    public SecretServiceTokenStore(ILogger<SecretServiceTokenStore> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// True when a Secret Service answers on the session bus within a short wait. Probes the bus
    /// on each read; the registration reads it once.
    /// </summary>
    public static bool IsSupported
    {
        get
        {
            // With no session bus address there is nothing to connect to, so the probe is skipped.
            var address = Address.Session;
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            // Disposing the connection ends a call still waiting after the timeout.
            using var connection = new Connection(address);
            try
            {
                // Wait returns false when the probe has not finished within ProbeTimeout. A failed
                // connect or an error reply to ReadAlias throws AggregateException, which also
                // counts as unsupported.
                return ProbeAsync(connection).Wait(ProbeTimeout);
            }
            catch (AggregateException)
            {
                return false;
            }
        }
    }

    public bool IsPersistent => true;

    public async Task<StoredSession?> LoadAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            using var connection = await ConnectAsync().ConfigureAwait(false);
            // Only items that are already unlocked, or that get unlocked here, come back. Locked
            // ones the user declines to unlock are left out, and the load then returns null.
            var items = await FindItemsAsync(connection, cancellationToken).ConfigureAwait(false);
            if (items.Length == 0)
            {
                return null;
            }

            // GetSecret needs a transfer session path. With "plain", the value comes back
            // unencrypted.
            var session = await OpenSessionAsync(connection).ConfigureAwait(false);
            var secret = await connection.CallMethodAsync(GetSecretMessage(connection, items[0], session),
                static (message, _) => ReadSecretValue(message)).ConfigureAwait(false);
            // Only the first match is read. Its bytes are the UTF-8 text that SaveAsync produced
            // with StoredSessionFormat.Serialize, so they are decoded the same way before parsing.
            return StoredSessionFormat.Parse(Encoding.UTF8.GetString(secret));
        }
        catch (Exception ex) when (IsBusError(ex))
        {
            // A keyring that fails only asks for a new login; a locked one that stays locked finds no item.
            LogUnreadable(_logger, ex);
            return null;
        }
    }

    public async Task SaveAsync(StoredSession session, CancellationToken cancellationToken = default)
    {
        // Errors reach the caller of SaveAsync, as with the other stores.
        using var connection = await ConnectAsync().ConfigureAwait(false);
        // The "default" alias names the collection that new items go into. The reply is that
        // collection's object path, or "/" when no alias is set.
        var collection = await connection.CallMethodAsync(ReadAliasMessage(connection, "default"),
            static (message, _) => message.GetBodyReader().ReadObjectPathAsString()).ConfigureAwait(false);
        if (collection == NoObject)
        {
            throw new InvalidOperationException("The keyring has no default collection.");
        }

        // The collection is unlocked first, which may show the keyring's password prompt. If the
        // user dismisses the prompt, the save fails with an exception.
        if (!await UnlockAsync(connection, [collection], cancellationToken).ConfigureAwait(false))
        {
            throw new InvalidOperationException("The keyring stayed locked.");
        }

        // A fresh transfer session supplies the session field of the secret struct built in
        // CreateItemMessage.
        var secretSession = await OpenSessionAsync(connection).ConfigureAwait(false);
        // UTF-8 here matches the decoding in LoadAsync.
        var secret = Encoding.UTF8.GetBytes(StoredSessionFormat.Serialize(session));
        // replace: true overwrites the item with the same attributes, so there is one session.
        await connection.CallMethodAsync(CreateItemMessage(connection, collection, secretSession, secret))
            .ConfigureAwait(false);
    }

    public async Task ClearAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            using var connection = await ConnectAsync().ConfigureAwait(false);
            // Deleting an unlocked item needs no prompt in gnome-keyring; a returned prompt is
            // not followed.
            foreach (var item in await FindItemsAsync(connection, cancellationToken).ConfigureAwait(false))
            {
                // Every match is deleted, not just the first one LoadAsync would read. Locked
                // items the user refuses to unlock are not returned, so they stay.
                await connection.CallMethodAsync(DeleteMessage(connection, item)).ConfigureAwait(false);
            }
        }
        catch (Exception ex) when (IsBusError(ex))
        {
            // Left behind, the item is replaced by the next save.
            LogDeleteFailed(_logger, ex);
        }
    }

    // 0.21.3 has no common base for its bus errors: error replies, connect and disconnect
    // failures, malformed messages.
    private static bool IsBusError(Exception ex) =>
        ex is DBusException or ConnectException or DisconnectedException or ProtocolException;

    private static async Task<Connection> ConnectAsync()
    {
        // Relies on a session bus address being present, which IsSupported checks.
        var connection = new Connection(Address.Session!);
        try
        {
            await connection.ConnectAsync().ConfigureAwait(false);
            return connection;
        }
        catch
        {
            // On a failed connect the connection is disposed here, because the caller never
            // receives it and cannot dispose it.
            connection.Dispose();
            throw;
        }
    }

    private static async Task ProbeAsync(Connection connection)
    {
        await connection.ConnectAsync().ConfigureAwait(false);
        // Any reply to ReadAlias, even "/", shows that a Secret Service is answering. An error
        // reply faults the task.
        await connection.CallMethodAsync(ReadAliasMessage(connection, "default")).ConfigureAwait(false);
    }

    /// <summary>
    /// The session's items, unlocked; none when there are none or their collection stays locked.
    /// </summary>
    private static async Task<ObjectPath[]> FindItemsAsync(Connection connection, CancellationToken cancellationToken)
    {
        // SearchItems replies with two object-path arrays: unlocked matches first, then locked
        // ones, and they are read in that order.
        var (unlocked, locked) = await connection.CallMethodAsync(SearchItemsMessage(connection),
            static (message, _) =>
            {
                var reader = message.GetBodyReader();
                return (reader.ReadArrayOfObjectPath(), reader.ReadArrayOfObjectPath());
            }).ConfigureAwait(false);
        // Locked matches are added only if unlocking them succeeds. For example, 1 unlocked and 1
        // locked item with the prompt accepted gives 2 paths, the unlocked one first.
        if (locked.Length > 0 && await UnlockAsync(connection, locked, cancellationToken).ConfigureAwait(false))
        {
            return [.. unlocked, .. locked];
        }

        return unlocked;
    }

    /// <summary>
    /// Unlocks the objects, showing the keyring's password prompt when it asks for one; false
    /// when the user dismisses it.
    /// </summary>
    private static async Task<bool> UnlockAsync(Connection connection, ObjectPath[] objects,
        CancellationToken cancellationToken)
    {
        // Unlock replies with the objects it unlocked at once and a prompt path. Only the prompt
        // path is kept.
        var prompt = await connection.CallMethodAsync(UnlockMessage(connection, objects),
            static (message, _) =>
            {
                var reader = message.GetBodyReader();
                reader.ReadArrayOfObjectPath();
                return reader.ReadObjectPathAsString();
            }).ConfigureAwait(false);
        // A "/" prompt means no user interaction is needed, and this is taken as success.
        if (prompt == NoObject)
        {
            return true;
        }

        // Completed(dismissed, result) ends the prompt; the watch is set before the prompt starts.
        var completed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        // Matches only the Completed signal sent from this prompt's object path, so signals from
        // other prompts are ignored.
        var rule = new MatchRule
        {
            Type = MessageType.Signal,
            Path = prompt,
            Interface = PromptInterface,
            Member = "Completed",
        };
        // Only the signal's first field, the dismissed flag, is read. Disposing the watch when the
        // method exits removes the match rule.
        using var watch = await connection.AddMatchAsync(rule,
            static (message, _) => message.GetBodyReader().ReadBool(),
            (exception, dismissed, _, _) =>
            {
                if (exception is null)
                {
                    // TrySet calls make any later signal or error after the first one have no
                    // effect.
                    completed.TrySetResult(dismissed);
                }
                else
                {
                    completed.TrySetException(exception);
                }
            },
            ObserverFlags.None, emitOnCapturedContext: false).ConfigureAwait(false);
        // The Prompt call returns before the user answers, and the answer arrives later as the
        // Completed signal.
        await connection.CallMethodAsync(PromptMessage(connection, prompt)).ConfigureAwait(false);
        // Cancellation ends only this wait; no Dismiss call is sent to the prompt.
        var dismissed = await completed.Task.WaitAsync(cancellationToken).ConfigureAwait(false);
        // A dismissed prompt means the objects stay locked, so false is returned.
        return !dismissed;
    }

    /// <summary>
    /// OpenSession replies with an output variant, which is skipped, then the new session's object
    /// path, which is returned.
    /// </summary>
    private static async Task<string> OpenSessionAsync(Connection connection) =>
        await connection.CallMethodAsync(OpenSessionMessage(connection),
            static (message, _) =>
            {
                var reader = message.GetBodyReader();
                reader.ReadVariantValue();
                return reader.ReadObjectPathAsString();
            }).ConfigureAwait(false);

    private static byte[] ReadSecretValue(Message message)
    {
        // Secret (oayays): session, parameters, value, content type.
        var reader = message.GetBodyReader();
        // A D-Bus struct starts on an 8-byte boundary, so the reader is aligned before the first
        // field.
        reader.AlignStruct();
        // The session path and the parameters are skipped, and only the value bytes are returned.
        reader.ReadObjectPath();
        reader.ReadArrayOfByte();
        return reader.ReadArrayOfByte();
    }

    private static MessageBuffer ReadAliasMessage(Connection connection, string alias)
    {
        using var writer = connection.GetMessageWriter();
        writer.WriteMethodCallHeader(Bus, ServicePath, ServiceInterface, "ReadAlias", "s");
        writer.WriteString(alias);
        return writer.CreateMessage();
    }

    private static MessageBuffer OpenSessionMessage(Connection connection)
    {
        // "plain": the secret travels unencrypted over the session bus, which only this user can
        // reach.
        using var writer = connection.GetMessageWriter();
        // The arguments are an algorithm name and a variant input. With "plain", secret values are
        // not encrypted.
        writer.WriteMethodCallHeader(Bus, ServicePath, ServiceInterface, "OpenSession", "sv");
        writer.WriteString("plain");
        writer.WriteVariantString("");
        return writer.CreateMessage();
    }

    private static MessageBuffer SearchItemsMessage(Connection connection)
    {
        using var writer = connection.GetMessageWriter();
        // The dictionary holds the single schema pair, the same pair CreateItemMessage writes as
        // the item's attributes.
        writer.WriteMethodCallHeader(Bus, ServicePath, ServiceInterface, "SearchItems", "a{ss}");
        var attributes = writer.WriteDictionaryStart();
        writer.WriteDictionaryEntryStart();
        writer.WriteString(SchemaAttribute);
        writer.WriteString(Schema);
        writer.WriteDictionaryEnd(attributes);
        return writer.CreateMessage();
    }

    private static MessageBuffer UnlockMessage(Connection connection, ObjectPath[] objects)
    {
        using var writer = connection.GetMessageWriter();
        // Object paths are written as an array, so a collection or several items can be unlocked
        // in one call.
        writer.WriteMethodCallHeader(Bus, ServicePath, ServiceInterface, "Unlock", "ao");
        var array = writer.WriteArrayStart(DBusType.ObjectPath);
        foreach (var path in objects)
        {
            writer.WriteObjectPath(path);
        }

        writer.WriteArrayEnd(array);
        return writer.CreateMessage();
    }

    private static MessageBuffer PromptMessage(Connection connection, string prompt)
    {
        using var writer = connection.GetMessageWriter();
        // Prompt is called on the prompt's own object path, not on the service path.
        writer.WriteMethodCallHeader(Bus, prompt, PromptInterface, "Prompt", "s");
        // No parent window id.
        writer.WriteString("");
        return writer.CreateMessage();
    }

    private static MessageBuffer CreateItemMessage(Connection connection, string collection, string session,
        byte[] secret)
    {
        using var writer = connection.GetMessageWriter();
        // The arguments are the item properties, the secret struct, and the replace flag, in that
        // order.
        writer.WriteMethodCallHeader(Bus, collection, CollectionInterface, "CreateItem", "a{sv}(oayays)b");
        var properties = writer.WriteDictionaryStart();
        writer.WriteDictionaryEntryStart();
        writer.WriteString("org.freedesktop.Secret.Item.Label");
        writer.WriteVariantString("Launcher session");
        writer.WriteDictionaryEntryStart();
        writer.WriteString("org.freedesktop.Secret.Item.Attributes");
        // The attributes property is a variant, so its a{ss} signature is written before the
        // dictionary it holds.
        writer.WriteSignature("a{ss}");
        var attributes = writer.WriteDictionaryStart();
        writer.WriteDictionaryEntryStart();
        writer.WriteString(SchemaAttribute);
        writer.WriteString(Schema);
        writer.WriteDictionaryEnd(attributes);
        writer.WriteDictionaryEnd(properties);
        // The secret struct in (oayays) order: transfer session, empty parameters, value bytes,
        // and content type.
        writer.WriteStructureStart();
        writer.WriteObjectPath(session);
        writer.WriteArray(Array.Empty<byte>());
        writer.WriteArray(secret);
        writer.WriteString("text/plain");
        writer.WriteBool(true);
        return writer.CreateMessage();
    }

    private static MessageBuffer GetSecretMessage(Connection connection, string item, string session)
    {
        using var writer = connection.GetMessageWriter();
        // GetSecret takes the transfer session path. Its reply is the secret struct that
        // ReadSecretValue unpacks.
        writer.WriteMethodCallHeader(Bus, item, ItemInterface, "GetSecret", "o");
        writer.WriteObjectPath(session);
        return writer.CreateMessage();
    }

    private static MessageBuffer DeleteMessage(Connection connection, string item)
    {
        using var writer = connection.GetMessageWriter();
        // Delete takes no arguments, so the header carries no signature.
        writer.WriteMethodCallHeader(Bus, item, ItemInterface, "Delete");
        return writer.CreateMessage();
    }

    /// <summary>
    /// Logged as a warning because LoadAsync catches the error and returns null.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo leer la sesión del llavero")]
    private static partial void LogUnreadable(ILogger logger, Exception exception);

    [LoggerMessage(Level = LogLevel.Warning, Message = "No se pudo borrar la sesión del llavero")]
    private static partial void LogDeleteFailed(ILogger logger, Exception exception);
}
