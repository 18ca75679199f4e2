/*
 * Contract for loading the page view models below a parent tile, optionally in a given language,
 * and for getting a page's background image id.
 */
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Tiles;

namespace TalroVia.Core.Pages
{
    public interface IPageConnectionService
    {
        Task<List<PageViewModel>> GetAllPageViewModels(TileViewModelBase parent);
        Task<List<PageViewModel>> GetAllPageViewModelsInLanguage(TileViewModelBase parent, Language language);
        Task<Guid> GetBackgroundImageFromPage(Guid? childPageId);
    }
}
