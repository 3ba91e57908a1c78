namespace Launcher.App.ViewModels;

/// <summary>One version block from the changelog.</summary>
public sealed record ChangelogEntry(string Title, string? Description, string? Date);
