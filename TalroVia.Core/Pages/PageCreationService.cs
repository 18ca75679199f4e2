/*
 * Builds the pages of one language together with their tiles. It fetches the page view models
 * through the connection service, then loads each page's tiles and stamps every tile with the
 * page's language id.
 */
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Services;

namespace TalroVia.Core.Pages;

public class PageCreationService : IPageCreationService
{
    private readonly ITileService _tileService;
    private readonly IPageConnectionService _pageService;

    public PageCreationService(ITileService tileService, IPageConnectionService pageService)
    {
        _tileService = tileService;
        _pageService = pageService;
    }

    public async Task<List<PageViewModel>> GetPagesInLanguage(TileViewModelBase parent, Language targetLanguage)
    {
        List<PageViewModel> pagesToReturn = await _pageService.GetAllPageViewModelsInLanguage(parent, targetLanguage);

        foreach (PageViewModel pageViewModel in pagesToReturn)
        {
            pageViewModel.Tiles = await _tileService.GetTilesForPage(pageViewModel.Id, pageViewModel);
            // Tiles take the page's language id even if they carried another one, and a null page
            // language clears it on each tile.
            SetLanguageId(pageViewModel.Tiles, pageViewModel.LanguageId);
        }

        return pagesToReturn;
    }

    private static void SetLanguageId(System.Collections.ObjectModel.ObservableCollection<ITile> tiles, Guid? languageId)
    {
        foreach (ITile tile in tiles)
        {
            tile.LanguageId = languageId;
        }
    }
}
