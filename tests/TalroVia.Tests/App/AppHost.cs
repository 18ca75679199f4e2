/*
 * Builds the app's service graph for tests that run against a content server at a given base URL,
 * with the local data redirected to a temporary folder. Whichever host was built last is the one
 * CommunityToolkit's Ioc.Default resolves from. Tests call SetupSync to define the entities and
 * sign in a fixed default user. They call Synced to also start the sync view model and wait until
 * the main page is ready. The test classes at the end stand in for the navigation, settings and
 * device services that need a window or a device. Because XDG_DATA_HOME and the forwarding
 * provider are process-wide, all hosts in one process share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Prinonor.EntityModel.Synchronization;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Services.BlobServices;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Configuration;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.DeviceInfo;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using Prinonor.EntityModel.Synchronization.Services.ExceptionLog;
using Prinonor.EntityModel.Synchronization.Services.Settings;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.Synchronization.Lock;
using Prinonor.EntityModel.Synchronization.Services.Synchronization.Steps;
using Prinonor.EntityModel.Synchronization.Services.User;
using Prinonor.MediaViewer.Core.Services.BlobLoader;
using TalroVia.Core.Pages;
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Pages.Tiles.Benefits;
using TalroVia.Core.Pages.Tiles.Comparison;
using TalroVia.Core.Pages.Tiles.Gallery;
using TalroVia.Core.Pages.Tiles.Products;
using TalroVia.Core.Pages.Tiles.References;
using TalroVia.Core.Shared.Config;
using TalroVia.Core.Shared.Contracts;
using TalroVia.Core.Shared.Database;
using TalroVia.Core.Shared.Device;
using TalroVia.Core.Shared.Services;
using TalroVia.Core.Shared.Services.Pages.Tiles;
using TalroVia.Core.Shared.Services.Sync;
using TalroVia.Core.Shared.Services.Sync.Schema;
using TalroVia.Core.Shared.Settings;
using TalroVia.WinUI.Services.Database;
using TalroVia.WinUI.Services.Device;
using Xunit;

namespace TalroVia.Tests.App
{
    /// <summary>
    /// The app's services composed as App.ConfigureServices composes them, with its local data in a fresh folder;
    /// only the WinUI-bound services are replaced by the smallest classes that behave like them.
    /// </summary>
    public sealed class AppHost
    {
        /// <summary>
        /// Ioc.Default can be configured only once, so it gets this single forwarder, and each new
        /// AppHost swaps in its own provider as Inner.
        /// </summary>
        private static readonly ForwardingServiceProvider Current = new ForwardingServiceProvider();

        static AppHost()
        {
            Ioc.Default.ConfigureServices(Current);
        }

        public IServiceProvider Services { get; }
        public TestNavigationService Navigation { get; } = new TestNavigationService();
        public TestAppSettings Settings { get; } = new TestAppSettings();

        public string DataHome { get; }

        /// <summary>
        /// A null device info service means the real network check is used, and a null data home
        /// means a new temporary directory. Passing an earlier host's DataHome lets a second host
        /// reopen the same local data.
        /// </summary>
        public AppHost(string baseUrl, IDeviceInfoService deviceInfoService = null, string dataHome = null)
        {
            DataHome = dataHome ??= Directory.CreateTempSubdirectory().FullName;
            // On Linux, .NET resolves LocalApplicationData from XDG_DATA_HOME, so the database
            // path service registered below points inside this folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            // This runs before the provider is built, on a DevConfig created only for this call
            // rather than the one registered below.
            new DevConfig().SetBaseUrl(baseUrl);

            var services = new ServiceCollection();
            services.AddSingleton<INavigationService>(Navigation);
            services.AddSingleton<IAppConfiguration, DevConfig>();
            services.AddSingleton<IAppEntityDefinition, SollalorEntityDefinition>();
            services.AddSingleton<IAppVersionService, TalroViaVersionService>();
            services.AddSingleton<IAppSettingsService, AppSettingsService>();
            services.AddSingleton<IUserService, SollalorUserService>();
            services.AddSingleton<ITileTypeService, TileTypeService>();
            services.AddSingleton<IGalleryTileService, GalleryTileService>();
            services.AddSingleton<IGalleryImageService, GalleryImageService>();
            services.AddSingleton<IReferencesTileService, ReferenceTileService>();
            services.AddSingleton<IReferenceFeatureService, ReferenceFeatureService>();
            services.AddSingleton<IReferenceImageService, ReferenceImageService>();
            services.AddSingleton<IReferenceProductService, ReferenceProductService>();
            services.AddSingleton<ITileService, TileService>();
            services.AddSingleton<IPageCreationService, PageCreationService>();
            services.AddSingleton<IPageConnectionService, PageConnectionService>();
            services.AddSingleton<ITileViewModelCreatorService, TileViewModelCreatorService>();
            services.AddSingleton<ILanguageInitialisationService, LanguageInitialisationService>();
            services.AddSingleton<IAppStore, AppStore>();
            services.AddSingleton<IAppSettings>(Settings);
            services.AddSingleton<IProductService, ProductService>();
            services.AddSingleton<IProductFeatureService, ProductFeatureService>();
            services.AddSingleton<IProductDetailTileService, ProductDetailTileService>();
            services.AddSingleton<IComparisonTileService, ComparisonTileService>();
            // The ?? expression has type IDeviceInfoService, so whichever object is used is
            // registered under that interface.
            services.AddSingleton(deviceInfoService ?? new DeviceInfoService());
            services.AddSingleton<IBenefitTileService, BenefitTileService>();
            services.AddSingleton<IBenefitCategoryService, BenefitCategoryService>();
            services.AddSingleton<IBenefitCategoryFeatureService, BenefitCategoryFeatureService>();

            services.AddSingleton<IHttpClientProvider, SollalorHttpClientProvider>();
            services.AddSingleton<ISynchronizableStatusConstraintsCollection>(SynchronizationConstants.StatusConstraintsCollection);
            services.AddSingleton<ISyncChainBuilder, SollalorChainBuilder>();
            services.AddSingleton<ISynchronizationLock, SynchronizationLock>();
            services.AddSingleton<ICacheCleaner, SollalorCacheCleaner>();
            services.AddSingleton<IDeviceInfoProvider, TestDeviceInfoProvider>();
            services.AddSingleton<IExceptionLogService, ExceptionLogService>();
            services.AddSingleton<ISynchronizationService, SollalorSynchronizationService>();
            // Each of these three registrations creates its own SollalorBlobService singleton, so
            // there is one instance per interface rather than a single shared object.
            services.AddSingleton<IBlobLoaderService, SollalorBlobService>();
            services.AddSingleton<IBlobService, SollalorBlobService>();
            services.AddSingleton<ISollalorBlobService, SollalorBlobService>();
            services.AddSingleton<IBlobPathService, SollalorBlobPathService>();
            services.AddSingleton<IBlobUploadIdentityManager, BlobUploadIdentityManager>();
            services.AddSingleton<IAppSchemaManager, SollalorSchemaManager>();
            services.AddSingleton<IDatabaseService, SollalorDatabaseService>();
            services.AddSingleton<ISollalorDatabaseValidatorService, SollalorDatabaseValidatorService>();
            // With isTestBuild false the app's own folder name is used, and under the redirected
            // data home it still lies inside the temporary folder.
            services.AddSingleton<IDatabasePathService>(new SollalorDatabasePathService(isTestBuild: false));

            // The view models are transient, so every Get of one creates a new instance.
            services.AddTransient<MainViewModel>();
            services.AddTransient<PopupViewModel>();
            services.AddTransient<DetailViewModel>();
            services.AddTransient<SyncViewModel>();
            services.AddTransient<NoDataPopupViewModel>();

            Services = services.BuildServiceProvider();
            // From here on, Ioc.Default in app code resolves from this host until a later host
            // takes over.
            Current.Inner = Services;
        }

        /// <summary>
        /// Throws when T is not registered, unlike Services.GetService, which gives null.
        /// </summary>
        public T Get<T>() => Services.GetRequiredService<T>();

        /// <summary>
        /// What App.SetupSync does at start: the entity definitions and the app's default user.
        /// </summary>
        /// <summary>
        /// A started app after its first sync of the content server: the main page with its pages.
        /// </summary>
        public static async Task<(AppHost, MainViewModel)> Synced(string baseUrl)
        {
            var host = new AppHost(baseUrl);
            await host.SetupSync();
            // Calling OnNavigatedTo by hand stands in for the root frame showing the sync page.
            // The wait below relies on the sync ending in NavigateToMainPage, which the test
            // navigation service only counts.
            host.Get<SyncViewModel>().OnNavigatedTo(null);
            await SampleContent.WaitUntil(() => host.Navigation.NavigatedToMainPage);
            var main = host.Get<MainViewModel>();
            // This newly resolved transient MainViewModel is awaited until it has selected a page
            // and is no longer busy.
            await SampleContent.WaitUntil(() => main.SelectedPage != null && !main.IsBusy);
            return (host, main);
        }

        public async Task SetupSync()
        {
            // The expiry is set to the latest possible date, and the user id is the same for every
            // host.
            var auth = new Authentication
            {
                AccessTokenExpiryDate = DateTimeOffset.MaxValue,
                User = new User
                {
                    Id = Guid.Parse("30bd9892-790b-4d44-b42d-42f43b7bd942"),
                    Name = "Default User",
                    Email = string.Empty
                }
            };

            Get<IAppEntityDefinition>().SetupEntities();
            await Get<IUserService>().SetCurrentUser(auth);
        }

        /// <summary>
        /// Before any host has been built, Inner is null and every lookup gives null.
        /// </summary>
        private class ForwardingServiceProvider : IServiceProvider
        {
            public IServiceProvider Inner { get; set; }

            public object GetService(Type serviceType) => Inner?.GetService(serviceType);
        }
    }

    /// <summary>
    /// Tests in this collection do not run in parallel with others. Each host rewrites the
    /// process-wide XDG_DATA_HOME, the Ioc.Default provider and the static selected tile.
    /// </summary>
    [CollectionDefinition(nameof(AppHost), DisableParallelization = true)]
    public class AppHostCollection
    {
    }

    /// <summary>
    /// Like the WinUI navigation service: remembers the page key, hands the navigation context's parameter to the
    /// context when it is navigation aware, and goes back to the page before.
    /// </summary>
    public class TestNavigationService : INavigationService
    {
        /// <summary>
        /// The back stack holds one entry per NavigateTo, with the navigation context's Context, or
        /// null when the parameter is not a NavigationContext.
        /// </summary>
        private readonly List<(string Key, object Context)> _stack = new List<(string, object)>();

        /// <summary>
        /// Records every key ever navigated to, in order, and GoBack does not remove them.
        /// </summary>
        public List<string> PageKeys { get; } = new List<string>();
        /// <summary>
        /// NavigateToMainPage only increments this counter. It pushes no stack entry and calls no
        /// view model.
        /// </summary>
        public int MainPageOpened { get; private set; }
        public bool NavigatedToMainPage => MainPageOpened > 0;
        public object CurrentContext => _stack.Count == 0 ? null : _stack[^1].Context;

        /// <summary>
        /// Unlike the WinUI service, this never refuses a navigation and ignores clearNavigation.
        /// It calls OnNavigatedTo only after pushing and showing the context, and a plain
        /// parameter's value is dropped from the stack.
        /// </summary>
        public bool NavigateTo(string pageKey, object parameter, bool clearNavigation = false)
        {
            var navigationContext = parameter as TalroVia.Core.Shared.Others.NavigationContext;
            PageKeys.Add(pageKey);
            _stack.Add((pageKey, navigationContext?.Context));
            Show(navigationContext?.Context);
            if (navigationContext?.Context is INavigationAware aware)
            {
                aware.OnNavigatedTo(navigationContext.Parameter);
            }
            return true;
        }

        /// <summary>
        /// Pops even the only entry, which the WinUI service refuses to do, and calls no
        /// OnNavigatedFrom. For example, after navigating to A and then B, GoBack makes A current
        /// and selects it again if it is a page or navigation tile. Popping the last entry leaves
        /// the selected tile unchanged.
        /// </summary>
        public bool GoBack()
        {
            if (_stack.Count == 0) return false;
            _stack.RemoveAt(_stack.Count - 1);
            Show(CurrentContext);
            return true;
        }

        /// <summary>
        /// What the page showing a page or navigation tile does: that tile becomes the selected one.
        /// </summary>
        private static void Show(object context)
        {
            // Any other context, null included, leaves the selected tile unchanged.
            if (context is TalroVia.Core.Pages.PageViewModel or TalroVia.Core.Pages.Tiles.NavigationTileViewModel)
            {
                // SelectedTile is static, so every host in the process shares it.
                TalroVia.Core.Pages.Tiles.TileViewModelBase.SelectedTile = (TalroVia.Core.Pages.Tiles.ITile) context;
            }
        }

        /// <summary>
        /// The WinUI service records the main page's content frame here, but with no frames there
        /// is nothing to do.
        /// </summary>
        public void SetFrameContent(object content)
        {
        }

        public void NavigateToMainPage()
        {
            MainPageOpened++;
        }
    }

    /// <summary>
    /// Like the WinUI settings: string values by key, the empty string for a key never saved.
    /// </summary>
    public class TestAppSettings : IAppSettings
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public string GetPreferenceByKey(string key) => _values.TryGetValue(key, out var value) ? value : string.Empty;

        /// <summary>
        /// Saving a key again replaces its value. Values live only as long as this instance, so
        /// each host starts with no saved settings.
        /// </summary>
        public void SavePreferenceByKey(string key, string value) => _values[key] = value;
    }

    /// <summary>
    /// Passing this to the AppHost constructor makes the app behave as if it were offline.
    /// </summary>
    public class OfflineDevice : IDeviceInfoService
    {
        public bool IsNetworkAvailable() => false;
    }

    /// <summary>
    /// Gives fixed version and device details in place of the platform's.
    /// </summary>
    public class TestDeviceInfoProvider : IDeviceInfoProvider
    {
        public string GetAppVersion() => "1.0.0.0";
        public string GetDeviceInformationAsJson() => "{}";
        public string GetDeviceInformationAsHtmlTable() => "<table></table>";
    }
}
