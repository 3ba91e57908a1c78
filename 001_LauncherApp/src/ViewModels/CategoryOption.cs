namespace Launcher.App.ViewModels;

/// <summary>A category to filter the news by.</summary>
public sealed record CategoryOption(string? Slug, string Name);
