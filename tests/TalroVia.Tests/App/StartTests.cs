/*
 * Exercises the start-up sync. Start builds an AppHost, sets up sync, records every Description
 * the sync state controller reports, and starts syncing through OnNavigatedTo. Tests then wait on
 * the host's navigation flags and check the sync state, the local tables and the blob folder.
 * Offline runs reuse the data home of an earlier online host. BusyUiThread replaces RxApp's
 * main-thread scheduler so queued UI work runs only when the test calls Run. The last tests drive
 * SyncStateController, a partial sync request and the database cleanup directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reflection;
using System.Threading.Tasks;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Services.BlobServices;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.User;
using Prinonor.MediaViewer.Core.Services.BlobLoader;
using ReactiveUI;
using Splat;
using TalroVia.Core.Pages;
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Shared.Enums;
using TalroVia.Core.Shared.Services.Sync;
using TalroVia.Core.Shared.Sync.Models;
using TalroVia.Core.Shared.Sync.Steps;
using TalroVia.Tests.Synchronization;
using Xunit;

namespace TalroVia.Tests.App
{
    [Collection(nameof(AppHost))]
    public class StartTests
    {
        /// <summary>
        /// device and dataHome are passed to AppHost unchanged. Offline tests hand in an
        /// OfflineDevice and the data home of an already synced host.
        /// </summary>
        private static async Task<(AppHost, SyncViewModel, List<string>)> Start(ContentServer server, TalroVia.Core.Shared.Device.IDeviceInfoService device = null, string dataHome = null)
        {
            var host = new AppHost(server.BaseUrl, device, dataHome);
            await host.SetupSync();
            var sync = host.Get<SyncViewModel>();
            var steps = new List<string>();
            // Subscribing before OnNavigatedTo catches the first step. The handler runs on
            // whichever thread raises the event, hence the lock around the list.
            sync.SyncStateController.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == "Description") lock (steps) steps.Add(sync.SyncStateController.Description);
            };
            // Navigating to the sync view starts the sync. Start returns without waiting for it to
            // finish.
            sync.OnNavigatedTo(null);
            return (host, sync, steps);
        }

        [Fact]
        public async Task FirstStartSyncsEveryTableAndTheBlobsThenOpensTheMainPage()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (host, sync, steps) = await Start(server);
            await SampleContent.WaitUntil(() => host.Navigation.NavigatedToMainPage);

            Assert.Equal(SyncState.FinishedWithSuccess, sync.SyncStateController.CurrentSyncState);
            var connection = (await host.Get<IUserService>().GetUserConnection()).Connection;
            // Every synced entity table except the popups endpoint must hold rows. The table name
            // is the assertion message, so a failure names the empty table.
            foreach (var entity in host.Get<IAppEntityDefinition>().Entities.Where(e => e.Endpoint != "/api/popups"))
            {
                var table = connection.GetMapping(entity.Type).TableName;
                Assert.True(await connection.ExecuteScalarAsync<int>($"select count(*) from {table}") > 0, table);
            }
            // The sample content yields exactly six blob files in the blob folder.
            Assert.Equal(6, Directory.GetFiles(await host.Get<IBlobPathService>().GetPath()).Length);
            Assert.Contains(steps, s => s.StartsWith("Tabellen werden synchronisiert"));
            Assert.Contains(steps, s => s.StartsWith("Blobs werden synchronisiert"));
            Assert.Equal(new[] {"de", "en"}, host.Get<IAppStore>().Languages.Select(l => l.LanguageCode));

            var loader = host.Get<IBlobLoaderService>();
            // The one PDF blob is read back through the loader to check that its content starts
            // with the PDF header.
            var datasheet = (await connection.Table<Prinonor.EntityModel.Synchronization.Models.Database.Blob.Blob>().ToListAsync()).Single(b => b.Mimetype == "application/pdf");
            using var stream = await loader.GetStreamForBlob(await loader.GetBlob(datasheet.Id));
            using var reader = new StreamReader(stream);
            Assert.StartsWith("%PDF", await reader.ReadToEndAsync());
        }

        [Fact]
        public async Task ProgressHandledAfterTheSyncFinishedOpensTheMainPageOnce()
        {
            var uiThread = new BusyUiThread();
            _ = RxApp.MainThreadScheduler; // RxApp set up as in the test runner before the busy UI thread stands in
            ModeDetector.OverrideModeDetector(uiThread);
            RxApp.MainThreadScheduler = uiThread;
            try
            {
                using var server = new ContentServer(SampleContent.Folder);
                var (host, sync, _) = await Start(server);
                // Once the UI thread has queued work, the sync task is read from the private
                // _syncInfo field and awaited. Progress reports therefore reach the UI only after
                // the sync has finished.
                await SampleContent.WaitUntil(() => uiThread.HasWork);
                var info = (SynchronizationInfo) typeof(SyncViewModel).GetField("_syncInfo", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(sync);
                await info!.SynchronizationTask;

                // Each poll drains the queue on the test thread until the main page has opened.
                await SampleContent.WaitUntil(() =>
                {
                    uiThread.Run();
                    return host.Navigation.NavigatedToMainPage;
                });
                // The delay gives a second, late navigation time to happen before the count is
                // checked.
                await Task.Delay(500);
                Assert.Equal(1, host.Navigation.MainPageOpened);
            }
            finally
            {
                // Restores the scheduler and mode detector even when an assertion fails, so other
                // tests in the collection are unaffected.
                RxApp.MainThreadScheduler = CurrentThreadScheduler.Instance;
                ModeDetector.OverrideModeDetector(new DefaultModeDetector());
            }
        }

        /// <summary>
        /// A UI thread busy until the test lets it run: it handles what was scheduled on it only then. As in the app,
        /// it is RxApp's one main-thread scheduler for all threads (not the test runner's one per thread).
        /// </summary>
        private sealed class BusyUiThread : LocalScheduler, IModeDetector
        {
            /// <summary>
            /// Holds actions queued by Schedule until Run. Every access is locked because any
            /// thread may schedule.
            /// </summary>
            private readonly List<Action> _queue = new List<Action>();

            public bool HasWork
            {
                get { lock (_queue) return _queue.Count > 0; }
            }

            /// <summary>
            /// Ignores dueTime and queues the action for Run. The returned handle cannot cancel it.
            /// </summary>
            public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                lock (_queue) _queue.Add(() => action(this, state));
                return Disposable.Empty;
            }

            public void Run()
            {
                // Takes snapshots until one comes back empty, so actions that schedule more work
                // are run within the same call.
                for (Action[] work; (work = Take()).Length > 0;)
                {
                    foreach (var action in work) action();
                }
            }

            private Action[] Take()
            {
                lock (_queue)
                {
                    var work = _queue.ToArray();
                    _queue.Clear();
                    return work;
                }
            }

            public bool? InUnitTestRunner() => false;
        }

        [Fact]
        public async Task WithoutNetworkASyncedDatabaseOpensTheMainPage()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (online, _, _) = await Start(server);
            await SampleContent.WaitUntil(() => online.Navigation.NavigatedToMainPage);

            // The second host reuses the first host's data home, so it finds a synced database
            // while its device reports no network.
            var (offline, sync, _) = await Start(server, new OfflineDevice(), online.DataHome);
            await SampleContent.WaitUntil(() => offline.Navigation.NavigatedToMainPage);

            Assert.Equal(SyncState.NoNetWorkConnection, sync.SyncStateController.CurrentSyncState);
            Assert.False(sync.ShowErrorMessage);
        }

        [Fact]
        public async Task WithoutNetworkAndWithoutDatabaseTheErrorMessageShows()
        {
            using var server = new ContentServer(SampleContent.Folder);
            // The assertions follow Start directly, so the offline state and the error flag are
            // already set when OnNavigatedTo returns.
            var (host, sync, _) = await Start(server, new OfflineDevice());

            Assert.Equal(SyncState.NoNetworkConnectionInitialSyncNeeded, sync.SyncStateController.CurrentSyncState);
            Assert.True(sync.ShowErrorMessage);
            Assert.False(host.Navigation.NavigatedToMainPage);
        }

        [Fact]
        public void TheSyncStateFollowsTheStepsAndTheOutcome()
        {
            var controller = new SyncStateController();
            // Step 1 of 4 appends "(1/4)" to the text and sets progress to 25, a quarter of 100.
            controller.SyncStepChanged(1, "Tabellen werden synchronisiert", 4);
            Assert.Equal("Tabellen werden synchronisiert (1/4)", controller.Description);
            Assert.Equal(25, controller.Progress);
            Assert.Equal(SyncState.UpdateView, controller.CurrentSyncState);

            var parameter = new SynchronizationParameter(Prinonor.EntityModel.Synchronization.SynchronizationDirection.Incoming, new List<IEntitySynchronisationBuilder>());
            var info = new SynchronizationInfo(parameter, new SynchronizationSettings(Prinonor.EntityModel.Synchronization.SynchronizationDirection.Incoming));
            // An unfinished sync leaves the state at UpdateView.
            controller.CheckSyncStatus(info);
            Assert.Equal(SyncState.UpdateView, controller.CurrentSyncState);

            // A finished sync with an exception recorded on its parameter gives
            // FinishedWithErrors.
            info.Finished = true;
            parameter.AddException(new InvalidOperationException());
            controller.CheckSyncStatus(info);
            Assert.Equal(SyncState.FinishedWithErrors, controller.CurrentSyncState);
        }

        [Fact]
        public async Task ASyncRequestedForSomeEntitiesPullsOnlyThose()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var host = new AppHost(server.BaseUrl);
            await host.SetupSync();

            // Only LanguageEntity is requested and the repair sync is off. Both sample languages
            // arrive while the tile table stays empty.
            var info = await host.Get<ISynchronizationService>().RequestSync(new SynchronizationSettings(
                Prinonor.EntityModel.Synchronization.SynchronizationDirection.Incoming, new List<Type> {typeof(LanguageEntity)}) {WithRepairSync = false});
            await info.SynchronizationTask;

            var connection = (await host.Get<IUserService>().GetUserConnection()).Connection;
            Assert.Equal(2, await connection.Table<LanguageEntity>().CountAsync());
            Assert.Equal(0, await connection.Table<TileEntity>().CountAsync());
        }

        [Fact]
        public async Task TheCleanupRemovesRowsMarkedDeleted()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var host = new AppHost(server.BaseUrl);
            await host.SetupSync();
            var connection = (await host.Get<IUserService>().GetUserConnection()).Connection;
            // One live row and one with DeletedAt set. The cleanup must remove only the second.
            await connection.InsertAsync(new LanguageEntity {Id = Guid.NewGuid(), LanguageCode = "de"});
            await connection.InsertAsync(new LanguageEntity {Id = Guid.NewGuid(), LanguageCode = "fr", DeletedAt = DateTime.UtcNow});

            // The cleanup runs on its own with an empty builder list, outside a full sync.
            await new SollalorDatabaseCleanup(connection, host.Get<IAppEntityDefinition>()).Run(
                new SynchronizationParameter(Prinonor.EntityModel.Synchronization.SynchronizationDirection.Incoming, new List<IEntitySynchronisationBuilder>()));

            Assert.Equal(new[] {"de"}, (await connection.Table<LanguageEntity>().ToListAsync()).Select(l => l.LanguageCode));
        }
    }
}
