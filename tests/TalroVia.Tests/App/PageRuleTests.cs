/*
 * Checks single page-layer rules outside the full page flow. These are the language fallback in
 * AppStore, that a navigation tile headlined "Rollladensysteme" gets no comparison tile, tile
 * lookup by id, and the mapping of tile type names to TileTypeEnum. The language test builds an
 * AppStore directly on TestAppSettings, while the others sync an AppHost against the sample
 * content first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalroVia.Core.Pages;
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Services;
using TalroVia.Tests.Synchronization;
using Xunit;

namespace TalroVia.Tests.App
{
    [Collection(nameof(AppHost))]
    public class PageRuleTests
    {
        /// <summary>
        /// A saved code that is not among the languages falls back to the first language. With
        /// nothing saved the result is "de", even when the list holds only "en".
        /// </summary>
        [Theory]
        [InlineData("fr", "en,de", "en")]
        [InlineData("", "en,de", "de")]
        [InlineData("", "en", "de")]
        public void TheCurrentLanguageFallsBackToTheFirstLanguageOrGerman(string saved, string languages, string expected)
        {
            var settings = new TestAppSettings();
            settings.SavePreferenceByKey("language", saved);
            var store = new AppStore(settings);

            // Each code doubles as its name and gets a fresh id, so only the code affects the
            // choice.
            store.InitLanguages(languages.Split(',').Select(code => new Language(code, code, Guid.NewGuid())).ToList());

            Assert.Equal(expected, store.CurrentLanguage.LanguageCode);
        }

        [Fact]
        public async Task AnExceptionHeadlineKeepsTheComparisonTileOff()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (_, main) = await AppHost.Synced(server.BaseUrl);
            var rollerShutters = main.SelectedPage.Tiles.OfType<NavigationTileViewModel>().Single();
            // The one navigation tile on the first page is renamed before it opens, so the
            // headline alone decides which tiles it gets.
            rollerShutters.Headline = "Rollladensysteme";

            rollerShutters.InvokeAction();
            // Waits for more than the back tile. Index 1, where the comparison tile otherwise
            // stands, must then hold the benefits tile.
            await SampleContent.WaitUntil(() => !rollerShutters.IsBusy && rollerShutters.Tiles.Count > 1);

            Assert.IsType<PopupTileViewModel<BenefitsContent>>(rollerShutters.Tiles[1]);
            Assert.DoesNotContain(rollerShutters.Tiles, t => t is PopupTileViewModel<ComparisonContent>);
        }

        [Fact]
        public async Task ATileIsFoundByItsId()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (host, main) = await AppHost.Synced(server.BaseUrl);
            var website = main.SelectedPage.Tiles.Single(t => t.Headline == "Website");

            // The service resolves the tile's Id back to its stored entry, whose Name matches the
            // headline.
            Assert.Equal("Website", (await host.Get<ITileService>().GetTileFromId(website.Id)).Name);
        }

        [Fact]
        public async Task TileTypesAreMappedByTheirName()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var (host, _) = await AppHost.Synced(server.BaseUrl);

            var types = (await host.Get<ITileTypeService>().GetTileTypes()).ToDictionary(t => t.Name, t => t.type);

            Assert.Equal(TileTypeEnum.Page, types["page"]);
            Assert.Equal(TileTypeEnum.PanelPage, types["panelPage"]);
            Assert.Equal(TileTypeEnum.SidePanel, types["side_panel"]);
            Assert.Equal(TileTypeEnum.Reference, types["reference"]);
            // An id that belongs to no tile yields NotDeclareded instead of throwing.
            Assert.Equal(TileTypeEnum.NotDeclareded, (await host.Get<ITileTypeService>().GetTileTypeForTile(Guid.NewGuid())).type);
        }
    }
}
