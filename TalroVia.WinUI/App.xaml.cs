/*
 * Starts the WinUI app: the constructor loads XAML, fills the shared container behind Ioc.Default,
 * wires Serilog and Sentry, and puts the static main window into full-screen mode. Launch then
 * runs SetupSync, which resolves the entity-definition and user services from that container,
 * before handing off to the activation service. Every later GetService call depends on
 * ConfigureServices having run first, so the constructor's order is load-bearing. Failures that
 * reach the XAML unhandled-exception event are sent to Sentry before the process goes down.
 */
using TalroVia.Core.Pages;
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Pages.Tiles.Benefits;
using TalroVia.Core.Pages.Tiles.Comparison;
using TalroVia.Core.Pages.Tiles.Gallery;
using TalroVia.Core.Pages.Tiles.Products;
using TalroVia.Core.Pages.Tiles.References;
using TalroVia.Core.Shared.Config;
using TalroVia.Core.Shared.Constants;
using TalroVia.Core.Shared.Contracts;
using TalroVia.Core.Shared.Database;
using TalroVia.Core.Shared.Device;
using TalroVia.Core.Shared.Services;
using TalroVia.Core.Shared.Services.Pages.Tiles;
using TalroVia.Core.Shared.Services.Sync;
using TalroVia.Core.Shared.Services.Sync.Schema;
using TalroVia.Core.Shared.Settings;
using TalroVia.WinUI.Activation;
using TalroVia.WinUI.Contracts.Services;
using TalroVia.WinUI.Services;
using TalroVia.WinUI.Services.Database;
using TalroVia.WinUI.Services.Device;
using TalroVia.WinUI.Views;
using TalroVia.WinUI.Views.Popups;
using Prinonor.EntityModel.Synchronization;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Models.Login;
using Prinonor.EntityModel.Synchronization.Services.BlobServices;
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
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.MediaViewer.Core.Services.BlobLoader;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Markup;
using Sentry;
using Sentry.Serilog;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.DependencyInjection;
using WinRT.Interop;
using Microsoft.UI.Windowing;
using Windows.Graphics;
using Serilog;
using Serilog.Events;

namespace TalroVia.WinUI;

public partial class App : Microsoft.UI.Xaml.Application, IXamlMetadataProvider
{
	/// <summary>
	/// Created in the static initializer, so the window exists before the constructor runs and can
	/// be used by StartAppInFullscreenMode; the title comes from the localized "AppDisplayName"
	/// resource, and app content is drawn into the title-bar area.
	/// </summary>
	public static Window MainWindow { get; set; } = new()
	{
		Title = Helpers.ResourceExtensions.GetLocalized("AppDisplayName"),
		ExtendsContentIntoTitleBar = true
	};

	/// <summary>
	/// Initializes the singleton application object.  This is the first line of authored code
	/// executed, and as such is the logical equivalent of main() or WinMain().
	/// </summary>
	public App()
	{
		// Loads the XAML-declared application resources before any service or view is resolved.
		InitializeComponent();
		// Ioc.Default can be given a provider only once, and every Ioc.Default.GetService call in
		// this class needs it, so this must precede SetupSync and activation.
		Ioc.Default.ConfigureServices(ConfigureServices());
		ConfigureSerilog();
		ConfigureSentry();
		
		// Runs in the constructor, so the window is already full-screen by the time OnLaunched
		// activates it.
		StartAppInFullscreenMode();
	}

	private static void StartAppInFullscreenMode()
	{
		// Walks from the WinUI Window to its native handle, then to a WindowId, then to the
		// AppWindow, which is the object that exposes SetPresenter.
		var hWnd = WindowNative.GetWindowHandle(MainWindow);
		var windowId = Win32Interop.GetWindowIdFromWindow(hWnd);
		var appWindow = AppWindow.GetFromWindowId(windowId);
		appWindow.SetPresenter(AppWindowPresenterKind.FullScreen);
	}

	/// <summary>
	/// Because this is async void, the caller does not wait for it; the awaits inside still keep
	/// sync setup ahead of activation.
	/// </summary>
	protected async override void OnLaunched(Microsoft.UI.Xaml.LaunchActivatedEventArgs args)
	{
		base.OnLaunched(args);

		// Entities and the current user are in place before any page is created by activation.
		await SetupSync();

		IActivationService activationService = Ioc.Default.GetService<IActivationService>();
		await activationService.ActivateAsync(args);
	}

    private static async Task SetupSync()
    {
	    // The access token expiry is DateTimeOffset.MaxValue, so any expiry comparison made
	    // against it treats the token as still valid; the user has a fixed Id and an empty email.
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

	    var entityDefinition = Ioc.Default.GetService<IAppEntityDefinition>();
		// Entity setup runs before SetCurrentUser, so the entity definitions are registered when
		// the user is set.
		entityDefinition.SetupEntities();

	    var userService = Ioc.Default.GetService<IUserService>();
	    await userService.SetCurrentUser(auth);
    }

	/// <summary>
	/// Services are registered as singletons, so one instance lives for the whole app. Views and
	/// view models are transient, so each resolve yields a fresh instance. The returned provider is
	/// the one stored in Ioc.Default.
	/// </summary>
	private IServiceProvider ConfigureServices()
	{
		var serviceCollection = new ServiceCollection();

		// Activation

		serviceCollection.AddTransient<ActivationHandler<LaunchActivatedEventArgs>, DefaultActivationHandler>();
		
		// Services
		serviceCollection.AddSingleton<IActivationService, ActivationService>();
		serviceCollection.AddSingleton<IPageService, PageService>();
		serviceCollection.AddSingleton<IWinUINavigationService, WinUINavigationService>();
		serviceCollection.AddSingleton<INavigationService, WinUINavigationService>();
		serviceCollection.AddSingleton<IAppConfiguration, DevConfig>();
		serviceCollection.AddSingleton<IAppEntityDefinition, SollalorEntityDefinition>();
		serviceCollection.AddSingleton<IAppVersionService, TalroViaVersionService>();
		serviceCollection.AddSingleton<IAppSettingsService, AppSettingsService>();
		serviceCollection.AddSingleton<IUserService, SollalorUserService>();
		serviceCollection.AddSingleton<ITileTypeService, TileTypeService>();
		serviceCollection.AddSingleton<IGalleryTileService, GalleryTileService>();
		serviceCollection.AddSingleton<IGalleryImageService, GalleryImageService>();
		serviceCollection.AddSingleton<IReferencesTileService, ReferenceTileService>();
		serviceCollection.AddSingleton<IReferenceFeatureService, ReferenceFeatureService>();
		serviceCollection.AddSingleton<IReferenceImageService, ReferenceImageService>();
		serviceCollection.AddSingleton<IReferenceProductService, ReferenceProductService>();
		serviceCollection.AddSingleton<ITileService, TileService>();
		serviceCollection.AddSingleton<IPageCreationService, PageCreationService>();
		serviceCollection.AddSingleton<IPageConnectionService, PageConnectionService>();
		serviceCollection.AddSingleton<ITileViewModelCreatorService, TileViewModelCreatorService>();
		serviceCollection.AddSingleton<ILanguageInitialisationService, LanguageInitialisationService>();
		serviceCollection.AddSingleton<IAppStore, AppStore>();
		serviceCollection.AddSingleton<IFileService, FileService>();
		serviceCollection.AddSingleton<IAppSettings, Services.AppSettings>();
		serviceCollection.AddSingleton<IProductService, ProductService>();
		serviceCollection.AddSingleton<IProductFeatureService, ProductFeatureService>();
		serviceCollection.AddSingleton<IProductDetailTileService, ProductDetailTileService>();
		serviceCollection.AddSingleton<IComparisonTileService, ComparisonTileService>();
		serviceCollection.AddSingleton<IDeviceInfoService, DeviceInfoService>();
		serviceCollection.AddSingleton<IBenefitTileService, BenefitTileService>();
		serviceCollection.AddSingleton<IBenefitCategoryService, BenefitCategoryService>();
		serviceCollection.AddSingleton<IBenefitCategoryFeatureService, BenefitCategoryFeatureService>();
		
		serviceCollection.AddSingleton<IHttpClientProvider, SollalorHttpClientProvider>();
		// Registers an already-built instance from SynchronizationConstants instead of a type, so
		// the container hands out that same object and never constructs one.
		serviceCollection.AddSingleton<ISynchronizableStatusConstraintsCollection>(SynchronizationConstants.StatusConstraintsCollection);
		serviceCollection.AddSingleton<ISyncChainBuilder, SollalorChainBuilder>();
		serviceCollection.AddSingleton<ISynchronizationLock, SynchronizationLock>();
		serviceCollection.AddSingleton<ICacheCleaner, SollalorCacheCleaner>();
		serviceCollection.AddSingleton<IDeviceInfoProvider, DeviceInfoProvider>();
		serviceCollection.AddSingleton<IExceptionLogService, ExceptionLogService>();
		serviceCollection.AddSingleton<ISynchronizationService, SollalorSynchronizationService>();
		serviceCollection.AddSingleton<IBlobLoaderService, SollalorBlobService>();
		serviceCollection.AddSingleton<IBlobService, SollalorBlobService>();
		serviceCollection.AddSingleton<ISollalorBlobService, SollalorBlobService>();
		serviceCollection.AddSingleton<IBlobPathService, SollalorBlobPathService>();
		serviceCollection.AddSingleton<IBlobUploadIdentityManager, BlobUploadIdentityManager>();
		serviceCollection.AddSingleton<IAppSchemaManager, SollalorSchemaManager>();
		serviceCollection.AddSingleton<IDatabaseService, SollalorDatabaseService>();
		serviceCollection.AddSingleton<ISollalorDatabaseValidatorService, SollalorDatabaseValidatorService>();

		// Built eagerly with isTestBuild false and registered as a ready instance, so every
		// consumer shares it.
		var databasePathService = new SollalorDatabasePathService(isTestBuild: false);
		serviceCollection.AddSingleton<IDatabasePathService>(databasePathService);
		
		// Views and ViewModels
		serviceCollection.AddTransient<MainViewModel>();
		// Each view is paired with its view model, and both are transient; the page service and
		// navigation service can resolve them by type on every navigation.
		serviceCollection.AddTransient<MainPage>();
		
		serviceCollection.AddTransient<PopupViewModel>();
		serviceCollection.AddTransient<PopupPage>();


		serviceCollection.AddTransient<DetailViewModel>();
		serviceCollection.AddTransient<DetailPage>();

		serviceCollection.AddTransient<SyncViewModel>();
		serviceCollection.AddTransient<SyncPage>();

		serviceCollection.AddTransient<NoDataPopupViewModel>();
		serviceCollection.AddTransient<NoDataPopup>();
		
		// Once built, the provider does not pick up registrations added to serviceCollection
		// afterwards.
		return serviceCollection.BuildServiceProvider();
	}

	private void ConfigureSentry()
	{
		// Sentry is initialized after Serilog, so the Serilog Sentry sink sends into this SDK
		// instance.
		SentrySdk.Init(options =>
		{
			options.Dsn = "https://00000000000000000000000000000000@sentry.example/1";
			// A rate of 0.3 means roughly 3 in every 10 transactions are sampled for performance
			// tracing; errors are still captured.
			options.TracesSampleRate = 0.3;
			// The environment tag comes from a shared constant, so events can be filtered by
			// deployment in Sentry.
			options.Environment = SentryConst.Environment;
		});

		// Hooks only exceptions surfaced through the XAML Application.UnhandledException event;
		// failures raised outside that event are not routed here.
		Current.UnhandledException += ExceptionHandler;
	}

	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions, System.Security.SecurityCritical]
	internal void ExceptionHandler(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
	{
		Exception ex = e.Exception;
		if (ex != null)
		{
			// Marking the exception as not handled, with a named mechanism, makes Sentry report it
			// as a crash coming from "Application.UnhandledException" and not as a captured error.
			ex.Data[Sentry.Protocol.Mechanism.HandledKey] = false;
			ex.Data[Sentry.Protocol.Mechanism.MechanismKey] = "Application.UnhandledException";
			SentrySdk.CaptureException(ex);
			// Blocks for at most 3 seconds so the queued event can be sent before the process
			// ends; e.Handled is left unset, so default termination follows.
			SentrySdk.FlushAsync(TimeSpan.FromSeconds(3)).Wait();
		}
	}

	private void ConfigureSerilog()
	{
		// Replaces the global Serilog logger with one whose only sink is Sentry: events at Debug
		// or above passed to the sink become breadcrumbs, and events at Warning or above become
		// Sentry events.
		Log.Logger = new LoggerConfiguration()
			.WriteTo.Sentry(o =>
			{
				o.MinimumBreadcrumbLevel = LogEventLevel.Debug;
				o.MinimumEventLevel = LogEventLevel.Warning;
			})
			.CreateLogger();
	}
}
