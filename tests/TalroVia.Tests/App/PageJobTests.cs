/*
 * Drives the page view models end to end. Each test serves the sample folder from a ContentServer,
 * gets a synced host and its MainViewModel from AppHost.Synced, then acts on pages and tiles and
 * checks the navigation's current context or page keys. Tile looks tiles up by headline and
 * demands exactly one match of the given type. OpenCompactSystems opens the one navigation tile
 * and waits for its child tiles to load. Content arrives asynchronously, so tests poll with
 * SampleContent.WaitUntil rather than asserting right after an action.
 */
using System.Linq;
using System.Threading.Tasks;
using TalroVia.Core.Pages;
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Pages.Tiles.Benefits;
using TalroVia.Core.Pages.Tiles.Comparison;
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Shared.Services;
using TalroVia.Core.Shared.Settings;
using TalroVia.Tests.Synchronization;
using Xunit;

namespace TalroVia.Tests.App
{
    /// <summary>
    /// Being in the AppHost collection makes xUnit run these tests one after another with the other
    /// classes in that collection, not in parallel.
    /// </summary>
    [Collection(nameof(AppHost))]
    public class PageJobTests
    {
        /// <summary>
        /// Single throws when no tile or more than one tile of type T has the headline, so a
        /// renamed or duplicated sample tile fails the test at the lookup.
        /// </summary>
        private static T Tile<T>(ITile parent, string headline) where T : ITile =>
            parent.Tiles.OfType<T>().Single(t => t.Headline == headline);

        /// <summary>
        /// Invokes the navigation tile on the selected page and returns it once it is no longer
        /// busy and holds a benefits popup tile. That popup tile is the sign that its child tiles
        /// have been built.
        /// </summary>
        private static async Task<NavigationTileViewModel> OpenCompactSystems(MainViewModel main)
        {
            var compact = Tile<NavigationTileViewModel>(main.SelectedPage, "Kompaktsysteme");
            compact.InvokeAction();
            await SampleContent.WaitUntil(() => !compact.IsBusy && compact.Tiles.OfType<PopupTileViewModel<BenefitsContent>>().Any());
            return compact;
        }

        [Fact]
        public async Task TheMainPageShowsThePagesOfTheLanguageWithTheirTiles()
        {
            using var server = new ContentServer(SampleContent.Folder);
            // The host syncs against the server's base URL before returning, so the pages are
            // already built when the assertions run.
            var (host, main) = await AppHost.Synced(server.BaseUrl);

            // Nothing has been saved yet, so the language falls back as in PageRuleTests and comes
            // out as "de".
            Assert.Equal("de", main.CurrentLanguage.LanguageCode);
            Assert.Equal(new[] {"Systeme", "Service"}, main.Tiles.Select(t => t.Headline));
            Assert.Same(main.Tiles[0], main.SelectedPage);
            Assert.True(main.SelectedPage.IsSelected);
            // The page image is read from a local file written during the sync.
            Assert.True(System.IO.File.Exists(main.ActualImageSource));
            Assert.Equal(new[] {"Kompaktsysteme", "Website", "Datenblatt", "Galerie", "Referenz Nord", "Demnächst"},
                main.SelectedPage.Tiles.Select(t => t.Headline));
            // The last pushed navigation key is the page view model's type name, so the selected
            // page was navigated to.
            Assert.Equal(typeof(PageViewModel).FullName, host.Navigation.PageKeys.Last());
        }

        [Fact]
        public async Task ChangingTheLanguageSavesItAndRebuildsThePages()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (host, main) = await AppHost.Synced(server.BaseUrl);

            // Setting CurrentLanguage rebuilds the pages asynchronously. The wait ends only once
            // the first headline has switched to "Systems".
            main.CurrentLanguage = main.AvailableLanguages.Single(l => l.LanguageCode == "en");
            await SampleContent.WaitUntil(() => !main.IsBusy && main.Tiles.FirstOrDefault()?.Headline == "Systems");

            // The choice is stored under the "language" preference, the key AppStore reads when it
            // initialises its languages.
            Assert.Equal("en", host.Get<IAppSettings>().GetPreferenceByKey("language"));
            Assert.Equal(new[] {"Systems", "Service"}, main.Tiles.Select(t => t.Headline));
            Assert.Contains(main.SelectedPage.Tiles, t => t.Headline == "Compact systems");
        }

        [Fact]
        public async Task PagesAreSelectedNextAndPreviousWithWrapAroundAndByClick()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (host, main) = await AppHost.Synced(server.BaseUrl);

            // There are two pages. Next from the first goes to the second, next again wraps to the
            // first, and previous from the first wraps to the last.
            main.SelectNextPage();
            Assert.Equal("Service", main.SelectedPage.Headline);
            main.SelectNextPage();
            Assert.Equal("Systeme", main.SelectedPage.Headline);
            main.SelectPreviousPage();
            Assert.Equal("Service", main.SelectedPage.Headline);
            // Selecting another page clears IsSelected on the page left behind.
            Assert.False(((PageViewModel) main.Tiles[0]).IsSelected);

            // Invoking a page tile navigates to that page, which becomes the navigation's current
            // context.
            main.Tiles[0].InvokeAction();
            Assert.Same(main.Tiles[0], host.Navigation.CurrentContext);
        }

        [Fact]
        public async Task SwipingBackFromASubPageOpensTheNavigationTileBeforeIt()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (host, main) = await AppHost.Synced(server.BaseUrl);
            var page = main.SelectedPage;
            var compact = await OpenCompactSystems(main);
            // A second navigation tile built from the host's services. It is parented to the first
            // page so it belongs to the same tile list.
            var other = new NavigationTileViewModel(host.Get<IComparisonTileService>(), host.Get<IBenefitTileService>(),
                host.Get<ITileService>(), host.Get<IAppStore>()) {Headline = "Andere", Parent = page};
            // Inserting at 0 gives Andere, Kompaktsysteme, Website, and so on. Moving Website to
            // index 1 gives Andere, Website, Kompaktsysteme, so a non-navigation tile now lies
            // between the open tile and the navigation tile before it.
            page.Tiles.Insert(0, other);
            page.Tiles.Move(page.Tiles.IndexOf(Tile<ITile>(page, "Website")), 1);

            // With the compact systems sub page open, previous skips the Website tile and opens
            // the nearest navigation tile before it.
            main.SelectPreviousPage();

            Assert.Same(other, host.Navigation.CurrentContext);
        }

        [Fact]
        public async Task ANavigationTileOpensItsPageWithBackComparisonAndBenefitTiles()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (host, main) = await AppHost.Synced(server.BaseUrl);

            var compact = await OpenCompactSystems(main);

            Assert.Same(compact, host.Navigation.CurrentContext);
            // The opened page starts with a back tile, then the comparison and benefits popup
            // tiles, followed by the product tiles.
            Assert.IsType<BackNavigationTileViewModel>(compact.Tiles[0]);
            Assert.Equal("Systemvergleich", compact.Tiles[1].Headline);
            Assert.Equal("Systemvorteile", compact.Tiles[2].Headline);
            Assert.Equal(new[] {"Produkt A", "Produkt B"}, compact.Tiles.OfType<ProductTileViewModel>().Select(t => t.Headline));

            // The back tile returns to the page that holds the navigation tile.
            compact.Tiles[0].InvokeAction();
            Assert.Same(main.SelectedPage, host.Navigation.CurrentContext);
        }

        [Fact]
        public async Task AProductTileOpensItsDetailPageWithItsFeatures()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (host, main) = await AppHost.Synced(server.BaseUrl);
            var compact = await OpenCompactSystems(main);
            var product = Tile<ProductTileViewModel>(compact, "Produkt A");

            product.InvokeAction();
            // Invoking the product switches to a DetailViewModel at once, but its tile context is
            // filled asynchronously, hence the wait before reading LeftTiles.
            var detail = (DetailViewModel) host.Navigation.CurrentContext;
            await SampleContent.WaitUntil(() => detail.TileContext != null);

            Assert.Equal("Ein kompaktes System für kleine Räume.", product.Description);
            Assert.IsType<BackNavigationTileViewModel>(detail.LeftTiles[0]);
            var features = detail.LeftTiles.OfType<PopupTileViewModel<ProductDetailContent>>().Single().Content;
            Assert.Equal("Produkt A", features.ProductName);
            // Name and value are joined per feature, so one comparison checks both the order and
            // the values.
            Assert.Equal(new[] {"Leistung=2 kW", "Gewicht=12 kg"}, features.ProductFeatures.Select(f => f.name + "=" + f.value));
        }

        [Fact]
        public async Task PopupTilesOpenTheirContentAndClose()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (host, main) = await AppHost.Synced(server.BaseUrl);
            var page = main.SelectedPage;

            // Counts the navigation keys before invoking the tile and waits until one more has
            // been pushed, so the result is the newly opened context. The result is null when that
            // context is not a PopupViewModel.
            async Task<PopupViewModel> Open(ITile tile)
            {
                var before = host.Navigation.PageKeys.Count;
                tile.InvokeAction();
                await SampleContent.WaitUntil(() => host.Navigation.PageKeys.Count > before);
                return host.Navigation.CurrentContext as PopupViewModel;
            }

            var website = await Open(Tile<ITile>(page, "Website"));
            Assert.Equal("https://www.example.com/talrovia", ((WebViewContent) website.PopupContent).Url);

            // The datasheet is a PDF whose URL is a local file path, so its blob was written to
            // disk.
            var datasheet = (WebViewContent) (await Open(Tile<ITile>(page, "Datenblatt"))).PopupContent;
            Assert.Equal("application/pdf", datasheet.WebViewData.MimeType);
            Assert.True(System.IO.File.Exists(datasheet.WebViewData.Url));

            var gallery = (GalleryContentViewModel) (await Open(Tile<ITile>(page, "Galerie"))).PopupContent;
            Assert.Equal(2, gallery.Images.Count(System.IO.File.Exists));

            var reference = await Open(Tile<ITile>(page, "Referenz Nord"));
            var referenceContent = (ReferenceContentViewModel) reference.PopupContent;
            // Joining every feature makes the assertion fail if anything besides the one location
            // feature is present.
            Assert.Equal("Standort: Hamburg", string.Join(",", referenceContent.Features.Select(f => f.Label + ": " + f.Value)));
            Assert.Equal("Kompaktanlage", referenceContent.Systems);
            // Exactly one reference image must exist as a local file.
            Assert.Single(referenceContent.Images, System.IO.File.Exists);
            Assert.Equal((int) HorizontalAlignment.Center, reference.HorizontalAlignment);

            // A tile without content pushes a NoDataPopupViewModel. That type is not a
            // PopupViewModel, so Open returns null.
            Assert.Null(await Open(Tile<ITile>(page, "Demnächst")));
            Assert.IsType<NoDataPopupViewModel>(host.Navigation.CurrentContext);

            var compact = await OpenCompactSystems(main);
            // Tiles 1 and 2 of the opened page are the comparison and benefits popup tiles, as
            // checked in ANavigationTileOpensItsPageWithBackComparisonAndBenefitTiles.
            var comparisonPopup = await Open(compact.Tiles[1]);
            var comparison = (ComparisonContent) comparisonPopup.PopupContent;
            Assert.Equal(new[] {"Produkt A", "Produkt B"}, comparison.Products.Select(p => p.Name));
            // The keys come out as "Gewicht", "Leistung", the reverse of the feature order on
            // product A's detail page.
            Assert.Equal(new[] {"Gewicht", "Leistung"}, comparison.ProductFeatureKeys);
            // Closing the popup puts navigation back on the compact systems page it was opened
            // from.
            comparisonPopup.Close();
            Assert.Same(compact, host.Navigation.CurrentContext);
            var benefitsPopup = await Open(compact.Tiles[2]);
            var benefit = ((BenefitsContent) benefitsPopup.PopupContent).Benefits.Single();
            Assert.Equal("Schnell montiert", benefit.Categories.Single().Features.Single().Headline);

        }
    }
}
