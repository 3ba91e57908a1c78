using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.App.Services;
using Launcher.Core.Api;
using Launcher.Core.Localization;
using Launcher.Core.Patching;
using Launcher.Core.Platform;
using Launcher.Core.Settings;

namespace Launcher.App.ViewModels;

/// <summary>
/// The settings dialog: the selected client's install folder, the download node (with a latency
/// test), the language, the logs folder and the version. Nothing is stored until Save; a language
/// picked here shows at once and Cancel puts the saved one back.
/// </summary>
public sealed partial class SettingsViewModel : ViewModelBase
{
    private readonly ISettingsService _settings;
    private readonly IGameClientService _clients;
    private readonly IDownloadNodeService _nodes;
    private readonly ILanguagePackService _languagePacks;
    private readonly IFolderPicker _folderPicker;
    private readonly IUrlOpener _urlOpener;
    private readonly INavigator _navigator;
    private readonly LauncherPaths _paths;
    private readonly GameClientDto? _client;
    private readonly string _savedInstallDir;
    private readonly string _defaultInstallDir;

    [ObservableProperty]
    private string _installDir;

    [ObservableProperty]
    private string? _installDirError;

    [ObservableProperty]
    private NodeOptionViewModel? _selectedNode;

    [ObservableProperty]
    private bool _isTestingNode;

    [ObservableProperty]
    private string? _nodeTestMessage;

    [ObservableProperty]
    private LanguageOption? _selectedLanguage;

    public SettingsViewModel(ISettingsService settings, IGameClientService clients, IDownloadNodeService nodes,
        ILanguagePackService languagePacks, IFolderPicker folderPicker, IUrlOpener urlOpener, INavigator navigator,
        LauncherPaths paths)
    {
        _settings = settings;
        _clients = clients;
        _nodes = nodes;
        _languagePacks = languagePacks;
        _folderPicker = folderPicker;
        _urlOpener = urlOpener;
        _navigator = navigator;
        _paths = paths;
        // Before the game screen has listed the clients there is no selection, and the folder is
        // the launcher's own install folder.
        _client = clients.Selected;
        _savedInstallDir = _client is null ? settings.InstallDirectory : clients.InstallDirectoryFor(_client);
        _defaultInstallDir = _client is null ? settings.DefaultInstallDirectory : clients.DefaultInstallDirectoryFor(_client);
        _installDir = _savedInstallDir;
    }

    public string InstallDirLabel => _client is null
        ? Localizer.Instance["Addons_GameFolder"]
        : $"{Localizer.Instance["Addons_GameFolder"]} · {_client.Name}";

    public ObservableCollection<NodeOptionViewModel> Nodes { get; } = [];

    public bool HasMultipleNodes => Nodes.Count > 1;

    public ObservableCollection<LanguageOption> AvailableLanguages { get; } = [];

    public string VersionText => $"{Localizer.Instance["AppTitle"]} {AppInfo.Version}";

    /// <summary>
    /// Lists the languages and the nodes, then measures each node's latency.
    /// </summary>
    public async Task LoadAsync()
    {
        foreach (var language in await _languagePacks.GetAvailableAsync())
        {
            AvailableLanguages.Add(language);
        }

        SelectedLanguage = AvailableLanguages.FirstOrDefault(language => language.Code == _settings.Language);

        IReadOnlyList<DownloadNodeDto> nodes;
        try
        {
            nodes = await _nodes.GetNodesAsync();
        }
        catch (ApiException exception)
        {
            NodeTestMessage = ErrorMessages.For(exception);
            return;
        }

        foreach (var node in nodes)
        {
            Nodes.Add(new NodeOptionViewModel(node));
        }

        OnPropertyChanged(nameof(HasMultipleNodes));
        var selected = DownloadNodeService.Select(nodes, _settings.Current.DownloadNodeId);
        SelectedNode = Nodes.FirstOrDefault(option => option.Node == selected);
        await TestNodesAsync();
    }

    partial void OnSelectedNodeChanged(NodeOptionViewModel? value) => NodeTestMessage = value?.LatencyMessage;

    /// <summary>A language picked here shows at once; it is stored on Save.</summary>
    partial void OnSelectedLanguageChanged(LanguageOption? value)
    {
        if (value is not null && value.Code != Localizer.Instance.Culture.Name)
        {
            _ = ShellViewModel.ApplyLanguageAsync(value.Code, _languagePacks);
            OnPropertyChanged(nameof(InstallDirLabel));
        }
    }

    private async Task TestNodesAsync()
    {
        IsTestingNode = true;
        try
        {
            await Task.WhenAll(Nodes.Select(async option =>
                option.ShowLatency(await _nodes.MeasureLatencyAsync(option.Node))));
        }
        finally
        {
            IsTestingNode = false;
        }

        NodeTestMessage = SelectedNode?.LatencyMessage;
    }

    [RelayCommand]
    private async Task BrowseInstallDirAsync()
    {
        InstallDir = await _folderPicker.PickAsync(InstallDir);
        InstallDirError = null;
    }

    [RelayCommand]
    private void ResetInstallDir()
    {
        InstallDir = _defaultInstallDir;
        InstallDirError = null;
    }

    [RelayCommand]
    private Task OpenInstallDirAsync() => _urlOpener.OpenFolderAsync(InstallDir);

    [RelayCommand]
    private Task OpenLogsAsync() => _urlOpener.OpenFolderAsync(_paths.LogsDirectory);

    [RelayCommand]
    private async Task CancelSettingsAsync()
    {
        _navigator.CloseOverlay();
        await ShellViewModel.ApplyLanguageAsync(_settings.Language, _languagePacks);
    }

    /// <summary>
    /// Stores folder, node and language; a folder that another client uses is refused, since two
    /// clients in one folder damage each other's files.
    /// </summary>
    [RelayCommand]
    private void SaveSettings()
    {
        var directory = InstallDir.Trim();
        if (string.IsNullOrEmpty(directory))
        {
            directory = _defaultInstallDir;
        }

        if (_client is not null && _clients.ClientUsing(directory, _client) is { } other)
        {
            InstallDirError = Localizer.Instance.Format("Settings_FolderInUse", other.Name);
            return;
        }

        var nodeId = SelectedNode?.Node.Id ?? _settings.Current.DownloadNodeId;
        var changed = directory != _savedInstallDir || nodeId != _settings.Current.DownloadNodeId;
        // The launcher's own folder goes with the node; a client's folder is kept per client.
        _settings.SaveGameSettings(_client is null ? directory : _settings.Current.InstallDirectory ?? string.Empty, nodeId);
        if (_client is not null)
        {
            _clients.SaveInstallDirectory(_client, directory);
        }

        if (SelectedLanguage is not null)
        {
            _settings.SetLanguage(SelectedLanguage.Code);
        }

        _navigator.GameSettingsSaved(changed);
    }
}

/// <summary>A download node in the settings list, with its measured latency.</summary>
public sealed partial class NodeOptionViewModel(DownloadNodeDto node) : ViewModelBase
{
    public DownloadNodeDto Node { get; } = node;

    public string Badge => Node.CountryCode;

    public string Label => Node.Name;

    public string Region => Node.Region;

    /// <summary>The latency once measured: "42 ms", or a dash when the node did not answer.</summary>
    [ObservableProperty]
    private string? _subtitle;

    public string? LatencyMessage { get; private set; }

    public void ShowLatency(TimeSpan? latency)
    {
        Subtitle = latency is { } value ? $"{(int)value.TotalMilliseconds} ms" : "—";
        LatencyMessage = latency is { } measured
            ? Localizer.Instance.Format("Settings_NodeLatency", Node.Name, (int)measured.TotalMilliseconds)
            : Localizer.Instance.Format("Settings_NodeUnreachable", Node.Name);
    }
}
