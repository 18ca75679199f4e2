/*
 * Runs an incoming data sync when the page is shown, reports its progress to the UI, and then
 * moves on to the main page. StartSync first checks the network. Without one, it sets a no-network
 * state on the SyncStateController and stops. With a network, it requests the sync and subscribes
 * to the sync's progress events. Each progress update is handed to the SyncStateController.
 * Reactive pipelines built in the constructor copy the controller's description and progress into
 * bindable properties and watch its CurrentSyncState. They navigate once a finishing state
 * appears, or raise ShowErrorMessage when no local database exists to fall back on.
 */
using TalroVia.Core.Shared.Contracts;
using TalroVia.Core.Shared.Database;
using TalroVia.Core.Shared.Device;
using TalroVia.Core.Shared.Enums;
using TalroVia.Core.Shared.Services.Sync;
using Prinonor.ContentModel.Progress;
using Prinonor.EntityModel.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.Synchronization.Steps;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace TalroVia.Core.Pages;

public class SyncViewModel : ReactiveObject, INavigationAware
{
    private readonly ISynchronizationService _synchronizationService;
    private readonly ISyncChainBuilder _syncChainBuilder;
    private readonly INavigationService _navigationService;
    private readonly IDeviceInfoService _deviceInfoService;

    /// <summary>
    /// Holds the progress subscription made in ObserveOnSyncProgress.
    /// </summary>
    private readonly CompositeDisposable _compositeDisposable = new();
    /// <summary>
    /// Assigned by CreateSyncProgressObservable before any progress handler is attached. It is read
    /// by that handler and by the CheckSyncStatus call.
    /// </summary>
    private SynchronizationInfo _syncInfo;
    private ISollalorDatabaseValidatorService _sollalorDatabaseValidatorService;

    public SyncStateController SyncStateController { get; set; }

    [ObservableAsProperty] public double SyncProgress { get; } = 0;
    [ObservableAsProperty] public string SyncStepDescription { get; } = string.Empty;
    [ObservableAsProperty] public bool IsNetworkAvailable { get; }
    [ObservableAsProperty] public bool ShowErrorMessage { get; }

    public SyncViewModel(ISynchronizationService synchronizationService,
        ISyncChainBuilder syncChainBuilder,
        INavigationService navigationService,
        ILanguageInitialisationService languageInitialisationService,
        IDeviceInfoService deviceInfoService,
        ISollalorDatabaseValidatorService sollalorDatabaseValidatorService)
    {
        _synchronizationService = synchronizationService ?? throw new ArgumentNullException(nameof(synchronizationService));
        _syncChainBuilder = syncChainBuilder ?? throw new ArgumentNullException(nameof(syncChainBuilder));
        _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        _deviceInfoService = deviceInfoService;
        _sollalorDatabaseValidatorService = sollalorDatabaseValidatorService;

        SyncStateController = new SyncStateController();
        // Each pipeline skips null values and mirrors one controller value into an
        // ObservableAsProperty. The ToPropertyEx calls back the attributed getters.
        this.WhenAnyValue(x => x.SyncStateController.Description)
            .WhereNotNull()
            .ToPropertyEx(this, x => x.SyncStepDescription);

        this.WhenAnyValue(x => x.SyncStateController.Progress)
            .WhereNotNull()
            .ToPropertyEx(this, x => x.SyncProgress);

        // Success, plain no-network and finished-with-errors all lead to the main page.
        // NoNetworkConnectionInitialSyncNeeded is left out, so the page stays and shows the error
        // instead.
        this.WhenAnyValue(x => x.SyncStateController.CurrentSyncState)
            .WhereNotNull()
            .Where(x => x == SyncState.FinishedWithSuccess ||
                        x == SyncState.NoNetWorkConnection ||
                        x == SyncState.FinishedWithErrors)
            .Take(1)
            .Subscribe(async x =>
            {
                // Localisation is awaited before navigating, so the main page opens with languages
                // initialised.
                await InitLocalisation(languageInitialisationService);
                NavigateToNextPage();
            });

        // True only for the no-network, no-local-database state. Every other state sets it back to
        // false.
        this.WhenAnyValue(x => x.SyncStateController.CurrentSyncState)
            .WhereNotNull()
            .Select(x => x == SyncState.NoNetworkConnectionInitialSyncNeeded)
            .ToPropertyEx(this, x => x.ShowErrorMessage);
    }

    private static Task InitLocalisation(ILanguageInitialisationService languageInitialisationService)
        => languageInitialisationService.InitLocalisation();

    private async Task StartSync()
    {
        if (!_deviceInfoService.IsNetworkAvailable())
        {
            // With an existing database, the app can continue offline, and NoNetWorkConnection
            // triggers navigation. Without one, the error state is set and no sync is attempted.
            SyncStateController.CurrentSyncState = _sollalorDatabaseValidatorService.DoesDatabaseExist() ? SyncState.NoNetWorkConnection : SyncState.NoNetworkConnectionInitialSyncNeeded;
            return;
        }

        var syncSettings = CreateSyncSettings();
        var syncProgressChangedObservable = await CreateSyncProgressObservable(syncSettings);
        ObserveOnSyncProgress(syncProgressChangedObservable);
    }

    private async Task<IObservable<ProgressState?>> CreateSyncProgressObservable(SynchronizationSettings syncSettings)
    {
        // The sync is requested before the observable is built, so _syncInfo is set by the time a
        // subscriber attaches its handler.
        _syncInfo = await _synchronizationService.RequestSync(syncSettings).AnyContext();
        // Each subscription attaches its own handler to OnProgressChanged, and disposing the
        // subscription detaches it again.
        return Observable.Create<ProgressState>(x =>
        {
            EventHandler<ProgressState> action = (_, e) => x.OnNext(e);
            _syncInfo.OnProgressChanged += action;
            return Disposable.Create(() => _syncInfo.OnProgressChanged -= action);
        });
    }

    private static SynchronizationSettings CreateSyncSettings()
    {
        // Incoming direction only, with repair sync turned off.
        return new SynchronizationSettings(SynchronizationDirection.Incoming)
        {
            WithRepairSync = false
        };
    }

    private void ObserveOnSyncProgress(IObservable<ProgressState?> syncProgressChangedObservable)
    {
        syncProgressChangedObservable
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(progressState =>
            {
                // Null progress states are skipped, so the controller is only updated with a real
                // step.
                if (progressState is not null)
                {
                    // The step number is turned into display text by the chain builder, then
                    // passed to the controller together with the total step count.
                    var syncStepDescription = _syncChainBuilder.GetDescriptionForStep(progressState.CurrentStep);
                    SyncStateController.SyncStepChanged(progressState.CurrentStep, syncStepDescription,
                        progressState.TotalSteps);

                    // Called after every non-null progress update, with the sync info captured
                    // when the sync was requested.
                    SyncStateController.CheckSyncStatus(_syncInfo);
                }
            })
            .DisposeWith(_compositeDisposable);
    }

    private void NavigateToNextPage() => _navigationService.NavigateToMainPage();

    /// <summary>
    /// Async void so it can match the navigation callback signature. The sync starts each time the
    /// page is navigated to.
    /// </summary>
    public async void OnNavigatedTo(object parameter) => await StartSync();

    public void OnNavigatedFrom() => throw new NotSupportedException();
}
