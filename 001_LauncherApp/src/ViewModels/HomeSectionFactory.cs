/*
 * Picks the view model that renders each home section and builds the built-in section list. Create
 * maps a section's kind to one view model class, and DefaultSections builds a shortcuts section
 * followed by a news section around the news items passed in. Titles, labels and descriptions come
 * from the shared localizer by key, so they follow the current language when these methods run.
 */
using Launcher.App.Localization;
using Launcher.Core.Api;
using Launcher.Core.Home;

namespace Launcher.App.ViewModels;

/// <summary>Creates the view model that renders a <see cref="HomeSection"/> of this launcher version.</summary>
public static class HomeSectionFactory
{
    /// <summary>
    /// News and Updates share one view model, as do Announcements and Events; any kind not listed,
    /// including values outside the enum, falls through to CustomSectionViewModel.
    /// </summary>
    public static HomeSectionViewModel Create(HomeSection section, ISectionNavigator navigator) => section.Kind switch
    {
        HomeSectionKind.Hero => new HeroSectionViewModel(section, navigator),
        HomeSectionKind.News or HomeSectionKind.Updates => new NewsSectionViewModel(section, navigator),
        HomeSectionKind.Announcements or HomeSectionKind.Events => new AnnouncementsSectionViewModel(section, navigator),
        HomeSectionKind.Addons => new AddonsSectionViewModel(section, navigator),
        HomeSectionKind.Shortcuts => new ShortcutsSectionViewModel(section, navigator),
        _ => new CustomSectionViewModel(section, navigator),
    };

    /// <summary>The shipped default sections: the shortcuts plus the latest-news strip.</summary>
    public static IReadOnlyList<HomeSection> DefaultSections(IReadOnlyList<NewsItemDto> latestNews) =>
    [
        DefaultShortcuts(),
        new HomeSection(
            Id: 0,
            Kind: HomeSectionKind.News,
            Title: Localizer.Instance["Dashboard_LatestNews"],
            Subtitle: string.Empty,
            News: latestNews,
            Announcements: [],
            Addons: null,
            Shortcuts: null),
    ];

    /// <summary>The five shipped shortcuts.</summary>
    public static HomeSection DefaultShortcuts()
    {
        // Read once, then captured by the local Shortcut function below.
        var localizer = Localizer.Instance;

        // Resource keys are built from name, so name "Profile" looks up Shortcut_Profile for the
        // label and ShortcutDesc_Profile for the description; each shortcut uses the "section"
        // action with no Url.
        ShortcutDto Shortcut(string section, string icon, string name) => new(
            Label: localizer["Shortcut_" + name],
            Description: localizer["ShortcutDesc_" + name],
            Icon: icon,
            Action: "section",
            Section: section,
            Url: null);

        // Uses Id 0, the same Id the news section in DefaultSections gets, so the two default
        // sections share one Id.
        return new HomeSection(
            Id: 0,
            Kind: HomeSectionKind.Shortcuts,
            Title: localizer["Dashboard_Shortcuts"],
            Subtitle: string.Empty,
            News: [],
            Announcements: [],
            Addons: null,
            Shortcuts:
            [
                Shortcut(section: LauncherSections.News, icon: "news", name: "News"),
                Shortcut(section: LauncherSections.Addons, icon: "addons", name: "Addons"),
                Shortcut(section: LauncherSections.Profile, icon: "profile", name: "Profile"),
                Shortcut(section: LauncherSections.Settings, icon: "settings", name: "Settings"),
                Shortcut(section: LauncherSections.Support, icon: "support", name: "Support"),
            ]);
    }
}
