/*
 * Immutable records and one enum that carry launcher API response data: runtime settings, feature
 * toggles, contact links, repack, backup and update details, news items, the current user with an
 * optional sanction, and server counts. Most fields are nullable, so absent values stay null
 * instead of needing defaults.
 */
using Launcher.Core.Models;

namespace NorneTia.Services.Api;

/// <summary>
/// Strongly-typed models for API responses. PascalCase keys are auto-bound via ConfigureHost
/// naming strategy.
/// </summary>
public sealed record ApiCore(
    string? Status,
    string? Version,
    string? MinLauncher,
    string? Rpc,
    string? ClientPath,
    string? ClientExe,
    string? AuthExe,
    string? AuthArgsTpl,
    string? WebLoginUrlTpl,
    string? GmUrlTpl,
    string? LauncherToken);

public sealed record ApiFeatures(
    FeatureToggle Register,
    FeatureToggle Login,
    FeatureToggle Gm,
    FeatureToggle Store,
    FeatureToggle Payment,
    FeatureToggle Discord,
    FeatureToggle Support,
    FeatureToggle News,
    FeatureToggle Updater,
    FeatureToggle Rpc);

public sealed record ApiContact(
    string? SeoDomain,
    string? Store,
    string? Discord,
    string? YouTube,
    string? Support,
    string? Payment,
    string? Instagram);

public sealed record ApiRepack(
    string? LatestVersion,
    long TotalSize,
    int PackCount,
    int BaseCount,
    string? PublishedAt);

public sealed record ApiBackup(
    string? Status,
    string? UploadUrl,
    int MaxSizeMB,
    int? Retry);

public enum NewsCategory
{
    /// <summary>
    /// NewsResource's CategoryToString writes each member as its own name and maps any value
    /// outside this list to Outro.
    /// </summary>
    Outro, Evento, Atualizacao, Manutencao, Patch, Aviso, Comunidade
}

/// <summary>
/// Id, Title, Date and Type are non-nullable; NewsResource escapes them into YAML and writes Image
/// and Link only when they are non-empty.
/// </summary>
public sealed record ApiNewsItem(
    string Id,
    string Title,
    string Date,
    string Type,
    NewsCategory Category,
    bool Featured,
    string? Image,
    string? Link);

public sealed record ApiUpdate(
    string? Updater,
    string? Laucher1,
    string? Laucher2,
    long? UpdaterSize,
    long? Laucher1Size,
    long? Laucher2Size,
    long? RepackSize);

public sealed record ApiSanction(string? Type, string? Reason, string? ExpiresAt);

/// <summary>
/// Only Authenticated is non-nullable; the identity, balance and avatar fields and Sanction may all
/// be null.
/// </summary>
public sealed record ApiMe(
    bool Authenticated,
    long? Id,
    string? Login,
    string? Role,
    string? FirstName,
    string? LastName,
    int? Points,
    int? Crowns,
    string? DiscordId,
    string? AvatarColor,
    string? AvatarUrl,
    ApiSanction? Sanction);

public sealed record ApiServer(
    int? Online,
    int? Population,
    string? Source);
