/*
 * Drives the game screen: it checks the chosen client's installed files against a release
 * manifest, downloads missing or mismatched files, and starts the game, exposing state, texts and
 * progress for binding. VerifyAsync repeats VerifySelectionAsync, which loads clients, manifest
 * and locale, runs the integrity checker and turns its result into a GameState. PrimaryAsync then
 * branches on that state to launch, download, pause or retry. The download and launch paths read
 * the manifest, client, directory, locale and verification cached by the last successful check,
 * and after a finished or redirected download a new check runs. A single-slot semaphore keeps
 * checks, downloads and launches from overlapping, and a generation counter bumped by client or
 * locale changes makes an operation in flight drop its results and re-check.
 */
namespace Launcher.App.ViewModels;

using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Launcher.App.Localization;
using Launcher.App.Services;
using Launcher.Core.Api;
using Launcher.Core.Auth;
using Launcher.Core.Patching;
using Launcher.Core.Settings;
using Microsoft.Extensions.Logging;

/// <summary>
/// Acciones del botón principal del juego.
/// El texto y el comando dependen del estado actual.
/// </summary>
public sealed partial class GameViewModel : ViewModelBase, IDisposable
{
    /// <summary>
    /// Capacity one. TryEnter takes it with a zero timeout, so a second check, download or launch
    /// returns at once instead of queuing, and Exit releases it in each operation's finally block.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly IGameManifestService _manifests;
    private readonly IGameClientService _clients;
    private readonly IIntegrityChecker _checker;
    private readonly IPatchDownloader _downloader;
    private readonly IDownloadNodeService _nodes;
    private readonly IGameProcessLauncher _processLauncher;
    private readonly ISettingsService _settings;
    private readonly ISessionService _session;
    private readonly ILogger<GameViewModel> _logger;
    /// <summary>
    /// Token source of the running download. PrimaryAsync cancels it when the button is pressed
    /// while downloading, and DownloadVerifiedAsync treats that cancellation as a pause. It is
    /// replaced, and the old one disposed, at the start of each download.
    /// </summary>
    private CancellationTokenSource? _download;

    /// <summary>
    /// The manifest narrowed to the chosen locale by GameLocales.ForLocale. It is set together with
    /// _client, _installDirectory and _locale only after a check completes for the current
    /// selection, and download and launch read it from there.
    /// </summary>
    private GameManifestDto? _manifest;
    private GameClientDto? _client;
    /// <summary>
    /// True when the manifest came from cache; a complete check then shows the offline detail text
    /// instead of the ready one.
    /// </summary>
    private bool _manifestFromCache;
    /// <summary>
    /// Result of the last completed check. Selection changes clear it, and DownloadVerifiedAsync
    /// refuses to run while it is null, so a download never uses the file list of a previous client
    /// or locale.
    /// </summary>
    private VerifyResult? _lastVerify;
    private string? _locale;
    /// <summary>
    /// Raised while lists and selections are refilled from code, so the selection-change handlers
    /// ignore those assignments instead of treating them as user choices.
    /// </summary>
    private bool _loadingClients;
    /// <summary>
    /// Set when a download finishes, so the check that follows shows the Checking step instead of
    /// Verifying, keeps the download statistics and ends in Done when complete. The check's finally
    /// block resets it.
    /// </summary>
    private bool _checkingDownload;
    /// <summary>
    /// True after the user cancelled a download. It makes the primary button read Resume, the title
    /// read Paused, and lets the next download keep its statistics and starting progress.
    /// </summary>
    private bool _paused;
    /// <summary>
    /// Copied from the verification that started the download; picks the Installing or the Updating
    /// title.
    /// </summary>
    private bool _freshInstall;
    /// <summary>
    /// Generation counter incremented on each client or locale change. Operations copy it when they
    /// start and compare it after every await to detect that their results belong to an older
    /// selection.
    /// </summary>
    private int _selectionVersion;
    private string _installDirectory = string.Empty;
    /// <summary>
    /// Mirrors whether the gate is held; it disables the client and locale selectors.
    /// </summary>
    private bool _operating;
    /// <summary>
    /// At most this many pending files are listed on screen; the rest are summarized in one line.
    /// </summary>
    private const int PendingFilesShown = 10;
    /// <summary>
    /// At most this many pending files are written to the log for one check.
    /// </summary>
    private const int PendingFilesLogged = 200;

    public ObservableCollection<GameClientDto> Clients { get; } = [];
    public ObservableCollection<GameLocaleDto> Locales { get; } = [];

    public GameViewModel(
        IGameManifestService manifests,
        IGameClientService clients,
        IIntegrityChecker checker,
        IPatchDownloader downloader,
        IDownloadNodeService nodes,
        IGameProcessLauncher processLauncher,
        ISettingsService settings,
        ISessionService session,
        ILogger<GameViewModel> logger)
    {
        _manifests = manifests;
        _clients = clients;
        _checker = checker;
        _downloader = downloader;
        _nodes = nodes;
        _processLauncher = processLauncher;
        _settings = settings;
        _session = session;
        _logger = logger;
        // The first check replaces this text once a session exists.
        StatusText = Localizer.Instance["Game_SignIn"];
    }

    /// <summary>Estado del juego.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsBusy))]
    [NotifyPropertyChangedFor(nameof(PrimaryText))]
    [NotifyPropertyChangedFor(nameof(IsProgressVisible))]
    [NotifyPropertyChangedFor(nameof(CanVerify))]
    [NotifyPropertyChangedFor(nameof(CanChangeClient))]
    [NotifyPropertyChangedFor(nameof(CanChangeLocale))]
    [NotifyPropertyChangedFor(nameof(ScreenTitle))]
    [NotifyPropertyChangedFor(nameof(Steps))]
    [NotifyPropertyChangedFor(nameof(CanShowDetails))]
    [NotifyPropertyChangedFor(nameof(IsScreenError))]
    [NotifyCanExecuteChangedFor(nameof(PrimaryCommand))]
    private GameState _state;

    /// <summary>Mensaje de estado.</summary>
    [ObservableProperty]
    private string _statusText = string.Empty;

    /// <summary>Detalle de la operación en curso.</summary>
    [ObservableProperty]
    private string? _detailText;

    /// <summary>Avance del 0 al 1.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PercentText))]
    private double _progress;

    /// <summary>Muestra los datos técnicos de la operación.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanShowDetails))]
    private bool _isDetailsVisible;

    /// <summary>
    /// Etapa alcanzada por la operación actual del juego.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ScreenTitle))]
    [NotifyPropertyChangedFor(nameof(Steps))]
    [NotifyPropertyChangedFor(nameof(CanShowDetails))]
    [NotifyPropertyChangedFor(nameof(IsProcessDone))]
    private GameProcessPhase _processPhase;

    /// <summary>Bytes descargados y total.</summary>
    [ObservableProperty]
    private string? _bytesText;

    /// <summary>Velocidad visible.</summary>
    [ObservableProperty]
    private string? _speedText;

    /// <summary>Tiempo restante visible.</summary>
    [ObservableProperty]
    private string? _remainingText;

    /// <summary>Nodo que sirve los archivos.</summary>
    [ObservableProperty]
    private string? _nodeText;

    /// <summary>Archivo en descarga.</summary>
    [ObservableProperty]
    private string? _currentFileText;

    /// <summary>Indica progreso sin porcentaje conocido.</summary>
    [ObservableProperty]
    private bool _isIndeterminate;

    /// <summary>Muestra el aviso de actualización.</summary>
    [ObservableProperty]
    private bool _isPromptVisible;

    /// <summary>Texto del aviso.</summary>
    [ObservableProperty]
    private string? _promptMessage;

    /// <summary>Archivos que necesitan trabajo.</summary>
    [ObservableProperty]
    private string? _pendingFilesText;

    /// <summary>Cliente seleccionado.</summary>
    [ObservableProperty]
    private GameClientDto? _selectedClient;

    /// <summary>Idioma seleccionado.</summary>
    [ObservableProperty]
    private GameLocaleDto? _selectedLocale;

    /// <summary>Indica si hay una operación tomando recursos del juego.</summary>
    public bool IsBusy
        => State is GameState.Checking or GameState.Downloading;

    /// <summary>Indica si el juego tiene varios clientes.</summary>
    public bool HasClientChoice
        => Clients.Count > 1;

    /// <summary>
    /// Cambiar de cliente comprueba el juego seleccionado y
    /// nunca ejecuta una segunda operación al mismo tiempo.
    /// </summary>
    public bool CanChangeClient
        => !IsBusy && !_operating;

    /// <summary>Indica si hay idiomas para elegir.</summary>
    public bool HasLocaleChoice
        => Locales.Count > 1;

    /// <summary>Indica si hay algún conjunto que elegir.</summary>
    public bool HasChoices
        => HasClientChoice || HasLocaleChoice;

    /// <summary>Cambiar idioma sigue la misma regla que cambiar de cliente.</summary>
    public bool CanChangeLocale
        => !IsBusy && !_operating;

    /// <summary>Muestra la barra de progreso.</summary>
    public bool IsProgressVisible
        => State is GameState.Checking or GameState.Downloading;

    /// <summary>Permite comprobar el juego instalado.</summary>
    public bool CanVerify
        => State is GameState.NotInstalled or GameState.NeedsUpdate
            or GameState.Ready or GameState.Error;

    /// <summary>Indica si se conoce una comprobación reciente.</summary>
    public bool HasVerified
        => _lastVerify is not null;

    /// <summary>Texto del botón principal.</summary>
    public string PrimaryText
    {
        get
        {
            var localizer = Localizer.Instance;

            // Downloading shows Pause because the same command cancels the download. NeedsUpdate
            // shows Resume only after a paused download. Ready, Checking and Unavailable fall to
            // Play; the last two are blocked by CanRunPrimary anyway.
            return State switch
            {
                GameState.NotInstalled => localizer["Game_Install"],
                GameState.NeedsUpdate when _paused => localizer["Game_Resume"],
                GameState.NeedsUpdate => localizer["Game_Update"],
                GameState.Downloading => localizer["Game_Pause"],
                GameState.Error => localizer["Game_Retry"],
                _ => localizer["Play"]
            };
        }
    }

    /// <summary>Porcentaje de avance.</summary>
    public string PercentText
        => (Progress * 100).ToString("0", Localizer.Instance.Culture) + " %";

    /// <summary>Nombre del cliente actual.</summary>
    public string ClientName
    {
        get
        {
            var client = SelectedClient;
            // A missing selection and the fallback client both show the fallback's name.
            return client is null || client.IsFallback
                ? GameClientDto.Fallback.Name
                : client.Name;
        }
    }

    /// <summary>Nombre del idioma actual.</summary>
    public string? LocaleName
        => SelectedLocale?.Name;

    /// <summary>Línea de estado del manifiesto.</summary>
    public string? VersionLabel
        => _manifest is null
            ? null
            : Localizer.Instance.Format("Game_ReadyDetail", _manifest.Version);

    /// <summary>Ruta donde se guarda la copia instalada.</summary>
    public string InstallDirectoryText
        => _installDirectory;

    /// <summary> Indica si la pantalla representa un error.
    /// Cuando es falso se pinta la vista normal.
    /// </summary>
    public bool IsScreenError
        => State == GameState.Error;

    /// <summary>True cuando la última operación terminó bien.</summary>
    public bool IsProcessDone
        => ProcessPhase == GameProcessPhase.Done;

    /// <summary>
    /// El botón de detalles se ofrece mientras hay una operación en marcha,
    /// en pausa, recién terminada o fallida.
    /// </summary>
    public bool CanShowDetails
        => !IsDetailsVisible
        && (IsBusy
            || _paused
            || ProcessPhase == GameProcessPhase.Done
            || (State == GameState.Error
                && ProcessPhase is not GameProcessPhase.None));

    /// <summary>
    /// Título de la pantalla. Solo lo marca el proceso de verdad:
    /// instalación, actualización, verificación o reanudación.
    /// En cualquier otro momento (idle, parcheado al día, …)
    /// se usa el estado basado en el texto existente.
    /// </summary>
    public string ScreenTitle
    {
        get
        {
            // Cases are tried in order. Ready gets its own title only after a process reaches
            // Done, and Checking only during the check that follows a download. For example, the
            // check run on entering the screen has phase Verifying, so it falls through and shows
            // StatusText.
            return State switch
            {
                GameState.Error => Localizer.Instance["Game_Screen_Error"],

                GameState.Ready when ProcessPhase == GameProcessPhase.Done =>
                    Localizer.Instance["Game_Screen_Ready"],

                GameState.Downloading =>
                    Localizer.Instance.Format(
                        _freshInstall
                            ? "Game_Screen_Installing"
                            : "Game_Screen_Updating",
                        ClientName),

                GameState.Checking when ProcessPhase == GameProcessPhase.Checking =>
                    Localizer.Instance["Game_Screen_Checking"],

                GameState.NeedsUpdate when _paused =>
                    Localizer.Instance["Game_Paused"],

                _ => StatusText
            };
        }
    }

    /// <summary>Pasos de la operación en curso.</summary>
    public IReadOnlyList<GameStep> Steps
    {
        get
        {
            // Index of the step in progress. None and Verifying both map to 0, and Done maps to 3,
            // one past the last step, so all three steps read Done.
            var current = ProcessPhase switch
            {
                GameProcessPhase.Verifying => 0,
                GameProcessPhase.Downloading => 1,
                GameProcessPhase.Checking => 2,
                GameProcessPhase.Done => 3,

                _ => 0
            };

            // Example: phase Downloading gives current 1, so step 0 is Done, step 1 Current and
            // step 2 Pending.
            GameStepStatus Status(int step)
                => step < current
                    ? GameStepStatus.Done
                    : step == current
                        ? GameStepStatus.Current
                        : GameStepStatus.Pending;

            // A new list is built on each read; bindings refresh it through the notifications
            // raised when State or ProcessPhase change.
            return
            [
                new GameStep(Localizer.Instance["Game_Step_Verify"], Status(0)),

                new GameStep(Localizer.Instance["Game_Step_Download"], Status(1)),

                new GameStep(Localizer.Instance["Game_Step_Check"], Status(2))
            ];
        }
    }

    /// <summary>
    /// Setting this also hides the details button, since CanShowDetails depends on
    /// IsDetailsVisible.
    /// </summary>
    [RelayCommand]
    private void ShowDetails()
        => IsDetailsVisible = true;

    [RelayCommand]
    private void HideDetails()
    {
        IsDetailsVisible = false;

        // The phase is kept while busy, paused or failed so the steps and the details button still
        // describe that operation. Otherwise it goes back to None, which also drops the Done title
        // on a ready screen.
        if (!IsBusy && !_paused && State != GameState.Error)
        {
            ProcessPhase = GameProcessPhase.None;
        }
    }

    /// <summary>
    /// These properties are computed from private fields that raise no notifications, so every
    /// change of those fields must be followed by this call.
    /// </summary>
    private void NotifyScreen()
    {
        OnPropertyChanged(nameof(ClientName));
        OnPropertyChanged(nameof(LocaleName));
        OnPropertyChanged(nameof(VersionLabel));
        OnPropertyChanged(nameof(InstallDirectoryText));
        OnPropertyChanged(nameof(ScreenTitle));
    }

    /// <summary>
    /// Limpia los datos de una verificación anterior para
    /// no mezclarlos con la nueva comprobación.
    /// </summary>
    private void ClearStats()
    {
        // The chained assignment clears all five statistics in one statement.
        BytesText = SpeedText = RemainingText = NodeText = CurrentFileText = null;
    }

    /// <summary>Libera la descarga; MainViewModel y el contenedor lo llaman los dos.</summary>
    public void Dispose()
    {
        // Cancelling before disposing lets a running download observe the cancellation; setting
        // null makes a repeated call skip the token source.
        _download?.Cancel();
        _download?.Dispose();
        _download = null;
        _gate.Dispose();
    }

    /// <summary>Comprueba el juego al entrar en la pantalla de Juego.</summary>
    public Task InitializeAsync()
        => VerifyAsync(showPrompt: true);

    /// <summary>Vuelve a comprobar el juego a petición del usuario.</summary>
    public async Task VerifyAsync(bool showPrompt)
    {
        // VerifySelectionAsync returns true only when the selection changed while it ran, so the
        // loop ends once a check finishes for a stable selection, the user is signed out, or
        // another operation holds the gate.
        while (await VerifySelectionAsync(showPrompt))
        {
            // Cambiar el selector durante la comprobación deja pendiente la
            // comprobación del nuevo cliente o idioma.
            showPrompt = true;
        }
    }

    private async Task<bool> VerifySelectionAsync(bool showPrompt)
    {
        // Without a session the screen goes Unavailable without taking the gate, which also
        // disables the primary command.
        if (!_session.IsAuthenticated)
        {
            SetState(GameState.Unavailable, Localizer.Instance["Game_SignIn"]);
            return false;
        }

        // Si el juego se está descargando, la comprobación no se
        // lanza: ya hay una operación en curso sobre los archivos.
        if (State == GameState.Downloading || !TryEnter())
        {
            // Returning false ends the VerifyAsync loop. A running check or download compares
            // _selectionVersion itself and starts the re-check once it finishes.
            return false;
        }

        // Generation snapshot taken after entering the gate, so a change made while waiting for it
        // cannot be missed.
        var selectionVersion = _selectionVersion;

        try
        {
            IsPromptVisible = false;
            // After a download the check shows as the third step, Checking; otherwise as the first
            // step, Verifying.
            ProcessPhase = _checkingDownload
                ? GameProcessPhase.Checking
                : GameProcessPhase.Verifying;

            // The post-download check keeps the download statistics on screen.
            if (!_checkingDownload)
            {
                ClearStats();
            }

            SetState(GameState.Checking, Localizer.Instance["Game_Checking"]);
            // The bar has no known total until the manifest gives the file count.
            IsIndeterminate = true;

            // Also refreshes Clients and SelectedClient; a null client means no release is
            // available.
            var client = await LoadClientsAsync();
            var manifest = client is null
                ? null
                : await _manifests.GetAsync(client);

            // The generation counter is read again after each await: a client or locale change
            // bumps _selectionVersion, and returning true makes VerifyAsync loop and check the new choice
            // instead of applying stale results.
            if (selectionVersion != _selectionVersion)
            {
                return true;
            }

            // With nothing usable, the cached fields are cleared so download and launch cannot act
            // on an older client's data.
            if (client is null || manifest is null)
            {
                _manifest = null;
                _client = null;
                _lastVerify = null;
                SetState(
                    GameState.Unavailable,
                    Localizer.Instance["Game_NoRelease"]);
                return false;
            }

            // The locale is chosen from settings, the existing config or the manifest, and the
            // manifest is narrowed to that locale's files.
            var installDirectory = _clients.InstallDirectoryFor(client);
            var locale = LoadLocales(client, manifest.Manifest, installDirectory);
            var verified = GameLocales.ForLocale(manifest.Manifest, locale);

            // Committed only after the generation check above, so download and launch always see
            // client, directory, locale and manifest from the same check.
            _client = client;
            _installDirectory = installDirectory;
            _locale = locale;
            _manifest = verified;
            _manifestFromCache = manifest.IsFromCache;
            IsIndeterminate = false;
            NotifyScreen();

            // Progress callbacks are posted to the context captured when this object is created.
            // Example: 250 of 1000 files checked gives Progress 0.25 and a percent of 25 %. A
            // total of 0 gives 0 instead of dividing by zero.
            var progress = new Progress<VerifyProgress>(value =>
            {
                Progress = value.TotalFiles == 0
                    ? 0 : (double)value.FilesChecked / value.TotalFiles;
                DetailText = Localizer.Instance.Format(
                    "Game_CheckingProgress",
                    value.FilesChecked,
                    value.TotalFiles);
            });

            // Task.Run moves the checker's work off the calling context; progress still arrives
            // through the Progress object.
            var result = await Task.Run(
                () => _checker.VerifyAsync(installDirectory, verified, progress));

            if (selectionVersion != _selectionVersion)
            {
                return true;
            }

            _lastVerify = result;

            // An existing installation's directory is remembered right away; a fresh install's
            // directory is remembered when its download starts.
            if (!result.IsFreshInstall)
            {
                _clients.KeepInstallDirectory(client, installDirectory);
            }
            // A completed check ends any pause, so the next download starts with fresh statistics
            // and progress.
            _paused = false;
            ApplyVerifyResult(result, showPrompt);
            // Example: after a download, a complete result gives Done and an incomplete one goes
            // back to the Downloading step; an ordinary check gives None.
            ProcessPhase = _checkingDownload && result.IsComplete
                ? GameProcessPhase.Done
                : _checkingDownload
                    ? GameProcessPhase.Downloading
                    : GameProcessPhase.None;

            // ApplyVerifyResult set Ready, which reset Progress to 0, so the full bar is restored
            // here.
            if (IsProcessDone)
            {
                IsIndeterminate = false;
                Progress = 1;
            }
        }
        catch (ApiException exception)
        {
            // Server and API failures are turned into text by ErrorMessages.
            SetState(GameState.Error, ErrorMessages.For(exception));
        }
        catch (PatchException exception)
        {
            SetState(GameState.Error, MessageFor(exception));
        }
        catch (Exception exception) when (exception is
            IOException or UnauthorizedAccessException)
        {
            // Only IO and access exceptions are caught here; other exception types leave
            // VerifyAsync after the finally block has run.
            LogUnexpected(_logger, exception);
            SetState(GameState.Error, Localizer.Instance["Game_Error_AccessDenied"]);
        }
        finally
        {
            // Whatever the outcome, the gate is released and the next check starts as an ordinary
            // one.
            IsIndeterminate = false;
            _checkingDownload = false;
            Exit();
            NotifyScreen();
        }

        // True when the selection changed during the check, including after an error, so
        // VerifyAsync checks the new selection.
        return selectionVersion != _selectionVersion;
    }

    /// <summary>
    /// Acción del botón principal: Jugar, instalar, actualizar,
    /// pausar, reanudar o reintentar según el estado del juego.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanRunPrimary), AllowConcurrentExecutions = true)]
    private async Task PrimaryAsync()
    {
        // Concurrent executions are allowed so that a press while Downloading runs this switch and
        // cancels the token while the earlier press is still awaiting the download. Checking and
        // Unavailable never get here because CanRunPrimary rejects them.
        switch (State)
        {
            case GameState.Ready:
                await LaunchAsync();
                break;

            case GameState.NotInstalled:
            case GameState.NeedsUpdate:
                await DownloadAsync();
                break;

            case GameState.Downloading:
                // DownloadVerifiedAsync handles this cancellation as a pause.
                _download?.Cancel();
                break;

            case GameState.Error:
                // Retrying runs a fresh check without showing the update prompt.
                await VerifyAsync(showPrompt: false);
                break;
        }
    }

    /// <summary>
    /// Re-evaluated whenever State changes, through the CanExecute notification declared on the
    /// state field.
    /// </summary>
    private bool CanRunPrimary()
        => State is not GameState.Unavailable and not GameState.Checking;

    /// <summary>
    /// Acción del botón "Comprobar archivos" visible en
    /// el progreso, en el aviso y en el error.
    /// Dispara una nueva verificación a demanda del usuario.
    /// </summary>
    [RelayCommand]
    private Task VerifyFilesAsync()
        => VerifyAsync(showPrompt: true);

    [RelayCommand]
    private async Task AcceptPromptAsync()
    {
        IsPromptVisible = false;

        // Downloads the issues found by the last check that raised the prompt.
        await DownloadAsync();
    }

    [RelayCommand]
    private void DismissPrompt()
        => IsPromptVisible = false;

    partial void OnSelectedClientChanged(GameClientDto? value)
    {
        // Ignored during refills from code, for an empty selection, or when the service already
        // has this client.
        if (_loadingClients || value is null || value == _clients.Selected)
        {
            return;
        }

        // The service records the choice, the generation moves on, and the cached data is cleared
        // so download and launch cannot use the previous client's files.
        _clients.Choose(value);
        _selectionVersion++;
        _lastVerify = null;
        _manifest = null;
        _client = null;
        // Started without awaiting; if the gate is busy, the running operation notices the new
        // generation and re-checks.
        _ = VerifyAsync(showPrompt: true);
    }

    partial void OnSelectedLocaleChanged(GameLocaleDto? value)
    {
        // Compared by code with the locale the last check applied.
        if (_loadingClients || value is null || value.Code == _locale)
        {
            return;
        }

        var client = _clients.Selected;

        if (client is null)
        {
            return;
        }

        // Stored per client slug, so LoadLocales takes it as the saved locale on the next check.
        _settings.Update(current => current.GameLocales[client.Slug] = value.Code);
        _selectionVersion++;
        // Clearing _lastVerify is enough to stop a download from using the previous locale's file
        // list.
        _lastVerify = null;
        _ = VerifyAsync(showPrompt: true);
    }

    /// <summary>
    /// Descarga verificada y devuelve el control a la reconciliación.
    /// </summary>
    private async Task DownloadAsync()
    {
        // Generation at the moment the download was requested.
        var selectionVersion = _selectionVersion;

        var completed = await DownloadVerifiedAsync(selectionVersion);

        // If the selection changed during the download, post-download check mode is dropped and
        // the new selection is checked with a prompt. A completed download is checked again
        // without a prompt. A paused or failed one is not checked.
        if (selectionVersion != _selectionVersion)
        {
            _checkingDownload = false;
            await VerifyAsync(showPrompt: true);
        }
        else if (completed)
        {
            await VerifyAsync(showPrompt: false);
        }
    }

    private async Task<bool> DownloadVerifiedAsync(int selectionVersion)
    {
        // Snapshot of the cached fields, used for the whole download even if a selection change
        // clears them meanwhile.
        var manifest = _manifest;
        var verify = _lastVerify;
        var client = _client;
        var installDirectory = _installDirectory;
        var locale = _locale;

        // Nothing to download without a successful check or when it was already complete; a busy
        // gate also returns false, so DownloadAsync only re-checks if the selection changed.
        if (manifest is null || verify is null || client is null
            || verify.IsComplete || !TryEnter())
        {
            return false;
        }

        // Saved only when no locale is stored for this client yet.
        if (locale is not null
            && _settings.Current.GameLocales.GetValueOrDefault(client.Slug) is null)
        {
            // Fijarlo antes de descargar: la descarga aplica los ficheros
            // del idioma elegido.
            _settings.Update(current => current.GameLocales[client.Slug] = locale);
        }

        IsPromptVisible = false;
        // The previous token source, cancelled or finished, is disposed before a new one replaces
        // it.
        _download?.Dispose();
        _download = new CancellationTokenSource();
        var token = _download.Token;
        var completed = false;

        // Read before _paused is cleared below.
        var resuming = _paused;
        _freshInstall = verify.IsFreshInstall;
        _paused = false;
        ProcessPhase = GameProcessPhase.Downloading;

        if (!resuming)
        {
            ClearStats();
        }

        // Details open automatically for every download.
        IsDetailsVisible = true;

        try
        {
            var nodes = await _nodes.GetNodesAsync(token);

            // The selection changed while nodes were fetched: the download phase is undone and
            // DownloadAsync re-checks the new selection.
            if (selectionVersion != _selectionVersion)
            {
                ProcessPhase = GameProcessPhase.None;
                IsDetailsVisible = false;
                return false;
            }

            // Nodes come ordered with the preferred node from settings in mind; nodes whose
            // BaseUrl is not an absolute URI are dropped, and the first remaining one is shown as
            // active.
            var sources = _nodes.OrderForDownload(
                    nodes,
                    _settings.Current.DownloadNodeId)
                .Select(node => Uri.TryCreate(node.BaseUrl, UriKind.Absolute, out var uri)
                    ? new DownloadSource(node.Id, node.Name, uri) : null)
                .OfType<DownloadSource>()
                .ToList();

            // No usable node leaves nothing to download from, so the screen shows an error.
            if (sources.Count == 0)
            {
                SetState(GameState.Error, Localizer.Instance["Game_Error_NoNodes"]);
                return false;
            }

            var activeSource = sources[0];
            // Progress as left by a pause, where it was restored after the state reset.
            var startingProgress = Progress;

            SetState(
                GameState.Downloading,
                Localizer.Instance.Format("Game_Downloading", activeSource.Name));

            // Example: a download paused at 0.4 resumes with the bar at 0.4; a new download starts
            // at 0.
            Progress = resuming ? startingProgress : 0;
            DetailText = null;
            NodeText = activeSource.Name;

            // Only the files listed as issues by the last check are downloaded.
            var files = verify.Issues.Select(issue => issue.File).ToList();
            // Tracked so the status text is rewritten only when the waiting flag flips.
            var waitingForConnection = false;

            var progress = new Progress<DownloadProgress>(value =>
            {
                // Callbacks are posted and can arrive after a pause or error, so the status is
                // only touched while still Downloading.
                if (value.WaitingForConnection != waitingForConnection
                    && State == GameState.Downloading)
                {
                    waitingForConnection = value.WaitingForConnection;
                    StatusText = waitingForConnection
                        ? Localizer.Instance["Game_WaitingForConnection"]
                        : Localizer.Instance.Format("Game_Downloading", activeSource.Name);
                }

                var source = value.Source;

                // When the reported source differs from the active one, the status names the new
                // node and the one it replaced; activeSource is then updated, so the message
                // appears once per switch.
                if (source is not null && source.Id != activeSource.Id
                    && State == GameState.Downloading)
                {
                    StatusText = Localizer.Instance.Format(
                        "Game_DownloadingFallback",
                        source.Name,
                        activeSource.Name);

                    activeSource = source;
                    NodeText = Localizer.Instance.Format(
                        "Game_Stat_NodeFallback",
                        source.Name);
                }

                BytesText = Localizer.Instance.Format(
                    "Game_DownloadProgressNoEta",
                    Formatting.Bytes(value.BytesDownloaded),
                    Formatting.Bytes(value.TotalBytes));
                // A speed of zero is shown as still calculating.
                SpeedText = value.BytesPerSecond > 0
                    ? Localizer.Instance.Format(
                        "Game_Stat_SpeedValue",
                        Formatting.Bytes((long)value.BytesPerSecond))
                    : Localizer.Instance["Game_Stat_Calculating"];
                RemainingText = value.Remaining is { } remaining
                    ? Formatting.Duration(remaining)
                    : Localizer.Instance["Game_Stat_Calculating"];
                // Keeps the last file name when a report carries none.
                CurrentFileText = value.CurrentFile ?? CurrentFileText;
                Progress = value.Fraction;
                // Speed and remaining time are part of the detail only when a speed is known.
                DetailText = value.BytesPerSecond > 0
                    ? Localizer.Instance.Format(
                        "Game_DownloadProgress",
                        Formatting.Bytes(value.BytesDownloaded),
                        Formatting.Bytes(value.TotalBytes),
                        Formatting.Bytes((long)value.BytesPerSecond),
                        Formatting.Duration(value.Remaining))
                    : Localizer.Instance.Format(
                        "Game_DownloadProgressNoEta",
                        Formatting.Bytes(value.BytesDownloaded),
                        Formatting.Bytes(value.TotalBytes));
            });

            // Remembered before downloading, so a fresh install's directory is kept even if the
            // download is paused or fails.
            _clients.KeepInstallDirectory(client, installDirectory);

            // The token goes to both Task.Run and the downloader, so cancellation stops either the
            // start or the running download.
            await Task.Run(
                () => _downloader.DownloadAsync(
                    installDirectory, sources, manifest.FilesPath, files, progress, token),
                token);

            // Marks the follow-up check as post-download; Checking does not reset Progress, so the
            // bar stays where the download left it until that check runs.
            completed = true;
            _checkingDownload = true;
            CurrentFileText = RemainingText = SpeedText = null;
            SetState(GameState.Checking, Localizer.Instance["Game_Checking"]);
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
            // The when filter above makes only cancellation of this download's own token count as
            // a pause.
            _paused = true;
            RemainingText = SpeedText = null;
            // SetState resets Progress for NeedsUpdate, so it is saved and restored to keep the
            // paused bar.
            var progress = Progress;
            SetState(GameState.NeedsUpdate, Localizer.Instance["Game_Paused"]);
            Progress = progress;
            // Shows the missing and mismatched counts from the verification this download started
            // from.
            DetailText = PendingDetail(verify);
        }
        catch (PatchException exception)
        {
            // Logged with its kind and path before the message replaces the status.
            LogPatchFailed(_logger, exception.Kind, exception.FilePath, exception);
            SetState(GameState.Error, MessageFor(exception));
        }
        catch (ApiException exception)
        {
            SetState(GameState.Error, ErrorMessages.For(exception));
        }
        finally
        {
            // The gate is free again when DownloadAsync starts its follow-up check.
            Exit();
        }

        return completed;
    }

    /// <summary>
    /// Lanza el ejecutable del cliente con el directorio de
    /// trabajo en la copia instalada.
    /// </summary>
    private async Task LaunchAsync()
    {
        // Snapshot of the cached fields; launching needs only a manifest.
        var manifest = _manifest;
        var installDirectory = _installDirectory;
        var locale = _locale;

        if (manifest is null || !TryEnter())
        {
            return;
        }

        try
        {
            if (locale is not null)
            {
                // Writes the chosen locale into the game's config before starting it.
                GameLocales.ApplyToConfig(installDirectory, locale, _logger);
            }

            await _processLauncher.LaunchAsync(
                installDirectory,
                ManifestPath.ExecutablePath(manifest));

            DetailText = Localizer.Instance["Game_Launched"];
            // On a ready screen this also resets the phase to None and closes the details.
            HideDetails();
        }
        catch (PatchException exception)
        {
            LogPatchFailed(_logger, exception.Kind, exception.FilePath, exception);
            SetState(GameState.Error, MessageFor(exception));
        }
        finally
        {
            Exit();
        }
    }

    /// <summary>
    /// Una comprobación o una descarga nunca se solapan. Si ya hay una
    /// operación en curso, este método no toca sus variables ni el estado visible.
    /// </summary>
    private bool TryEnter()
    {
        // Zero timeout: returns false at once when another operation holds the gate.
        if (!_gate.Wait(0))
        {
            return false;
        }

        // Selectors are disabled as soon as the gate is taken.
        SetOperating(true);
        return true;
    }

    private void Exit()
    {
        SetOperating(false);
        // Selectors are enabled again before the gate is released.
        _gate.Release();
    }

    private void SetOperating(bool operating)
    {
        _operating = operating;
        OnPropertyChanged(nameof(CanChangeClient));
        OnPropertyChanged(nameof(CanChangeLocale));
    }

    private async Task<GameClientDto?> LoadClientsAsync()
    {
        // Fetched before the flag is raised, so the flag only covers the synchronous refill below.
        var clients = await _clients.GetClientsAsync();
        _loadingClients = true;

        try
        {
            // The collection is rebuilt only when its contents differ, using the default equality
            // of the client type, so an unchanged list keeps its bound items.
            if (!clients.SequenceEqual(Clients))
            {
                Clients.Clear();

                foreach (var client in clients)
                {
                    Clients.Add(client);
                }

                OnPropertyChanged(nameof(HasClientChoice));
                OnPropertyChanged(nameof(HasChoices));
            }

            // Assigned while the flag is raised, so OnSelectedClientChanged returns early instead
            // of starting another check.
            SelectedClient = _clients.Selected;
        }
        finally
        {
            _loadingClients = false;
        }

        // The service's selection, which can be null when no client is available.
        return _clients.Selected;
    }

    private string? LoadLocales(
        GameClientDto client,
        GameManifestDto manifest,
        string installDirectory)
    {
        // A manifest without locales yields an empty list and no choice.
        var locales = manifest.Locales ?? [];
        var savedLocale = _settings.Current.GameLocales.GetValueOrDefault(client.Slug);
        // The game's config is read only when nothing is saved and the manifest offers locales.
        var configured = savedLocale is null && locales.Count > 0
            ? GameLocales.ReadFromConfig(installDirectory)
            : null;
        var chosen = GameLocales.Choose(manifest, savedLocale, configured);

        // The choice is saved only when it matches the locale read from the config, ignoring case,
        // so an installed game's existing language becomes the stored choice; any other default is
        // stored when a download starts.
        if (savedLocale is null && chosen is not null
            && string.Equals(chosen, configured, StringComparison.OrdinalIgnoreCase))
        {
            _settings.Update(current => current.GameLocales[client.Slug] = chosen);
        }

        _loadingClients = true;

        try
        {
            if (!locales.SequenceEqual(Locales))
            {
                Locales.Clear();

                foreach (var locale in locales)
                {
                    Locales.Add(locale);
                }

                OnPropertyChanged(nameof(HasLocaleChoice));
                OnPropertyChanged(nameof(HasChoices));
            }

            // Matches the code exactly; null when nothing was chosen or the code is not listed.
            SelectedLocale = Locales.FirstOrDefault(locale => locale.Code == chosen);
        }
        finally
        {
            _loadingClients = false;
        }

        // Becomes _locale and narrows the manifest in VerifySelectionAsync.
        return chosen;
    }

    private void ApplyVerifyResult(VerifyResult result, bool showPrompt)
    {
        // Empty when no manifest is cached.
        var version = _manifest?.Version ?? string.Empty;
        // Cleared so a ready or fresh-install result never shows an older list.
        PendingFilesText = null;

        // A complete result returns before the prompt is touched; the prompt was already hidden
        // when the check started.
        if (result.IsComplete)
        {
            SetState(GameState.Ready, Localizer.Instance["Game_Ready"]);
            DetailText = Localizer.Instance.Format(
                _manifestFromCache ? "Game_OfflineDetail" : "Game_ReadyDetail", version);
            return;
        }

        if (result.IsFreshInstall)
        {
            // A fresh install shows the full download size and prompts with the install directory.
            SetState(GameState.NotInstalled, Localizer.Instance["Game_NotInstalled"]);
            DetailText = Localizer.Instance.Format(
                "Game_InstallSize", Formatting.Bytes(result.DownloadBytes));
            PromptMessage = Localizer.Instance.Format(
                "Game_PromptInstall", _installDirectory);
        }
        else
        {
            // An update reports the issue count and lists the pending files on screen and in the
            // log.
            SetState(
                GameState.NeedsUpdate,
                Localizer.Instance.Format("Game_NeedsUpdate", result.Issues.Count));
            DetailText = PendingDetail(result);
            PromptMessage = Localizer.Instance.Format(
                "Game_PromptMessage",
                result.Issues.Count, Formatting.Bytes(result.DownloadBytes));
            PendingFilesText = PendingFiles(result);
            LogPendingFiles(result);
        }

        // Only checks that ask for it show the prompt; a retry from an error does not.
        IsPromptVisible = showPrompt;
    }

    /// <summary>
    /// Rutas que faltan o no coinciden, con su tamaño, para que un
    /// jugador pegue este texto en un informe de incidencia en vez de
    /// inventarlo. Va en un bloque aparte para no mezclarse con el
    /// detalle técnico de descarga.
    /// </summary>
    private static string PendingFiles(VerifyResult result)
    {
        // Example: 13 issues give 10 file lines followed by one line saying 3 more.
        var lines = result.Issues
            .Take(PendingFilesShown)
            .Select(issue => Localizer.Instance.Format(
                issue.Kind == FileIssueKind.Missing
                    ? "Game_PendingFileMissing"
                    : "Game_PendingFileMismatch",
                issue.File.Path,
                Formatting.Bytes(issue.File.Size)))
            .ToList();

        if (result.Issues.Count > PendingFilesShown)
        {
            lines.Add(Localizer.Instance.Format(
                "Game_PendingFilesMore",
                result.Issues.Count - PendingFilesShown));
        }

        // Lines are joined with the platform's newline.
        return string.Join(Environment.NewLine, lines);
    }

    /// <summary>
    /// El mismo listado, en el log, con un resumen y como mucho
    /// <see cref="PendingFilesLogged"/> archivos.
    /// </summary>
    private void LogPendingFiles(VerifyResult result)
    {
        // The summary carries the full counts even when the file list below is capped.
        LogPendingSummary(
            _logger,
            result.Issues.Count,
            result.MissingCount,
            result.MismatchCount,
            _installDirectory);

        // Writes at most 200 files, one log entry each.
        foreach (var issue in result.Issues.Take(PendingFilesLogged))
        {
            LogPendingFile(
                _logger, issue.Kind, issue.File.Path, issue.File.Size);
        }
    }

    /// <summary>
    /// Missing count, mismatched count and bytes to download, in that order.
    /// </summary>
    private static string PendingDetail(VerifyResult result)
        => Localizer.Instance.Format(
            "Game_NeedsUpdateDetail",
            result.MissingCount,
            result.MismatchCount,
            Formatting.Bytes(result.DownloadBytes));

    /// <summary>
    /// Any state other than Checking or Downloading resets Progress and DetailText, so callers that
    /// want a value there set it after this call, as ApplyVerifyResult and the pause path do.
    /// </summary>
    private void SetState(GameState state, string status)
    {
        State = state;
        StatusText = status;

        if (state != GameState.Checking && state != GameState.Downloading)
        {
            Progress = 0;
            DetailText = null;
        }
    }

    private static string MessageFor(PatchException exception)
    {
        var message = KindMessage(exception);

        // Example: 4 failed files give the first file's message plus a note about 3 more; 0 or 1
        // give the message alone.
        return exception.FailedFiles <= 1
            ? message
            : $"{message} {Localizer.Instance.Format(
                "Game_Error_MoreFiles", exception.FailedFiles - 1)}";
    }

    private static string KindMessage(PatchException exception)
    {
        var localizer = Localizer.Instance;

        // Kinds not listed here fall back to the network message.
        return exception.Kind switch
        {
            PatchErrorKind.Server => localizer.Format(
                "Game_Error_Server", exception.FilePath, exception.StatusCode),

            PatchErrorKind.HashMismatch => localizer.Format(
                "Game_Error_Hash", exception.FilePath),

            PatchErrorKind.FileInUse => localizer.Format(
                "Game_Error_FileInUse", exception.FilePath),

            PatchErrorKind.AccessDenied => localizer["Game_Error_AccessDenied"],

            PatchErrorKind.InsufficientSpace => localizer.Format(
                "Game_Error_Space", Formatting.Bytes(exception.RequiredBytes)),

            PatchErrorKind.InvalidManifest => localizer["Game_Error_Manifest"],

            PatchErrorKind.LaunchFailed => localizer["Game_Error_Launch"],

            PatchErrorKind.WineMissing => localizer["Game_Error_WineMissing"],

            PatchErrorKind.WineFailed => localizer["Game_Error_WineFailed"],

            _ => localizer["Game_Error_Network"]
        };
    }

    /// <summary>
    /// Source-generated logging method; the exception is attached to the warning entry.
    /// </summary>
    [LoggerMessage(
        Level = LogLevel.Warning,
        Message = "Error del actualizador ({Kind}) en {Path}")]
    private static partial void LogPatchFailed(
        ILogger logger, PatchErrorKind kind, string path, Exception exception);

    /// <summary>
    /// One summary entry per check that found pending files.
    /// </summary>
    [LoggerMessage(
        Level = LogLevel.Information,
        Message = "Verificación: {Count} archivos pendientes"
            + " ({Missing} faltan, {Mismatch} no coinciden) en {Directory}")]
    private static partial void LogPendingSummary(
        ILogger logger, int count, int missing, int mismatch, string directory);

    /// <summary>
    /// One entry per pending file, up to the logging cap.
    /// </summary>
    [LoggerMessage(
        Level = LogLevel.Information,
        Message = "Pendiente ({Kind}): {Path} ({Size} bytes)")]
    private static partial void LogPendingFile(
        ILogger logger, FileIssueKind kind, string path, long size);

    /// <summary>
    /// Used for IO and access failures during a check, which also show the access-denied message.
    /// </summary>
    [LoggerMessage(Level = LogLevel.Error, Message = "Error inesperado verificando el juego")]
    private static partial void LogUnexpected(ILogger logger, Exception exception);
}
