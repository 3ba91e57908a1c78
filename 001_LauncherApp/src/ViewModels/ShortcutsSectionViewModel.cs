using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Input;
using Launcher.Core.Api;
using Launcher.Core.Home;

namespace Launcher.App.ViewModels;

/// <summary>The quick-action card of the dashboard — a row of icon buttons leading to the launcher's own pages or to links.</summary>
public sealed class ShortcutsSectionViewModel : HomeSectionViewModel
{
    public IReadOnlyList<ShortcutViewModel> Items { get; }

    public override bool IsEmpty => Items.Count == 0;

    public ShortcutsSectionViewModel(HomeSection section, ISectionNavigator navigator)
        : base(section)
    {
        Items = new List<ShortcutViewModel>(
            section.Shortcuts.Select(shortcut => new ShortcutViewModel(shortcut, navigator)));
    }
}

/// <summary>One button in a <see cref="ShortcutsSectionViewModel"/> — an icon, a label and where it goes.</summary>
public sealed partial class ShortcutViewModel : ViewModelBase
{
    private readonly ShortcutDto _shortcut;
    private readonly ISectionNavigator _navigator;

    public ShortcutViewModel(ShortcutDto shortcut, ISectionNavigator navigator)
    {
        _shortcut = shortcut;
        _navigator = navigator;
    }

    public string Label => _shortcut.Label;

    public string? Description => _shortcut.Description;

    public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

    /// <summary>
    /// Only the exact action "url" is external; any other value, including null, is handled as an
    /// in-app page.
    /// </summary>
    public bool IsExternal => _shortcut.Action == "url";

    /// <summary>
    /// Looked up on each read, so the icon follows the current application resources; with no
    /// running application the getter returns null.
    /// </summary>
    public Geometry? Icon
    {
        // The icon name maps to a geometry resource of the application; an unrecognised name
        // falls back to the link icon.
        get
        {
            Application? app = Application.Current;
            // A missing name maps to an empty key and so to "IconLink"; a found resource that is
            // not a Geometry also yields null.
            return app is not null
                && app.TryFindResource(IconKeys.GetValueOrDefault(_shortcut.Icon ?? string.Empty, "IconLink"), out object? resource)
                ? resource as Geometry
                : null;
        }
    }

    [RelayCommand]
    private Task OpenAsync()
    {
        if (IsExternal)
        {
            return _navigator.OpenLinkAsync(_shortcut.Url);
        }

        // Anything else is treated as a page name.
        _navigator.Open(_shortcut.Section ?? string.Empty);
        return Task.CompletedTask;
    }

    /// <summary>The icon names a shortcut may use, mapped to their resource keys.</summary>
    private static readonly IReadOnlyDictionary<string, string> IconKeys = new Dictionary<string, string>(StringComparer.Ordinal)
    {
        ["home"] = "IconHome",
        ["news"] = "IconArticle",
        ["addons"] = "IconExtension",
        ["settings"] = "IconSettings",
        ["profile"] = "IconPerson",
        ["support"] = "IconHelp",
        ["play"] = "IconPlay",
        ["download"] = "IconDownload",
        ["calendar"] = "IconCalendar",
        ["star"] = "IconStar",
        ["shop"] = "IconCart",
        ["trophy"] = "IconTrophy",
        ["chat"] = "IconForum",
        ["info"] = "IconInfo",
        ["link"] = "IconLink",
    };
}
