/*
 * Contract for building the page view models under a parent tile in a target language.
 */
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Tiles;

namespace TalroVia.Core.Pages;

public interface IPageCreationService
{
    Task<List<PageViewModel>> GetPagesInLanguage(TileViewModelBase parent, Language targetLanguage);
}
