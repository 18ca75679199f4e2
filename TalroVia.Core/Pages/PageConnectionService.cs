/*
 * Loads start pages from the user's synchronized database and turns them into page view models
 * that can be shown as tiles. Each public GetAll method queries the start-page entities for one
 * language. It maps each entity to a Page by resolving its page-type name to the PageType enum,
 * then builds one PageViewModel per page and attaches a background image path from the blob
 * service. Every query gets its connection from the user service, and pages are processed one at a
 * time in query order. GetBackgroundImageFromPage separately looks up one page's background image
 * id.
 */
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Contracts;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace TalroVia.Core.Pages;

public class PageConnectionService : IPageConnectionService
{
    private readonly IUserService _userService;
    private readonly ISollalorBlobService _sollalorBlobService;
    private readonly IAppStore _appStore;


    public PageConnectionService(IUserService userService, ISollalorBlobService sollalorBlobService, IAppStore appStore)
    {
        _userService = userService;
        _sollalorBlobService = sollalorBlobService;
        _appStore = appStore;
    }


    /// <summary>
    /// Uses the app store's current language and returns an empty list when the entity query yields
    /// null. Every created view model gets the same parent.
    /// </summary>
    public async Task<List<PageViewModel>> GetAllPageViewModels(TileViewModelBase parent)
    {
        List<PageViewModel> pageViewModels = new List<PageViewModel>();
        List<PageEntity>? startPageEntities = await GetAllPageEntities();
        if (startPageEntities == null)
        {
            return pageViewModels;
        }

        List<Page> startPages = await ConvertToPage(startPageEntities);

        foreach (Page page in startPages)
        {
            pageViewModels.Add(await CreatePageViewModelFromEntity(page, parent));
        }

        return pageViewModels;
    }


    /// <summary>
    /// Runs the same pipeline as GetAllPageViewModels but filters by the given language's id
    /// instead of the current one.
    /// </summary>
    public async Task<List<PageViewModel>> GetAllPageViewModelsInLanguage(TileViewModelBase parent, Language language)
    {
        List<PageViewModel> pageViewModels = new List<PageViewModel>();

        List<PageEntity> startPageEntities = await GetPageEntitiesInLanguage(language);
        List<Page> startPages = await ConvertToPage(startPageEntities);

        foreach (Page page in startPages)
        {
            pageViewModels.Add(await CreatePageViewModelFromEntity(page, parent));
        }

        return pageViewModels;
    }


    private async Task<PageViewModel> CreatePageViewModelFromEntity(Page pageEntity, TileViewModelBase parent)
    {
        PageViewModel pageViewModel = new PageViewModel()
        {
            Headline = pageEntity.Name,
            Parent = parent,
            Id = pageEntity.Id,
            Type = pageEntity.PageType,
            LanguageId = pageEntity.LanguageId
        };

        await SetBackgroundImageSourceToTileIfExists(pageEntity, pageViewModel);

        return pageViewModel;
    }


    private async Task<List<PageEntity>?> GetAllPageEntities()
    {
        DbConnection connection = await _userService.GetUserConnection();
        IEntityRepository<PageEntity> pageRepo = connection.SynchronizationEntityManager.RepositoryFor<PageEntity>();
        IEntityRepository<LanguageEntity> languageRepo = connection.SynchronizationEntityManager.RepositoryFor<LanguageEntity>();

        // First throws if no language with code "de" exists, even when a current language is set,
        // because this lookup runs before the fallback is chosen.
        LanguageEntity deLanguage = (await languageRepo.Query
            .Where(x => x.LanguageCode == "de")
            .Fetch()).First();

        // Prefers the app store's current language and falls back to the "de" language id when
        // none is set.
        Guid currentLanguageId = _appStore.CurrentLanguage?.LanguageId ?? deLanguage.Id;

        // Returns only start pages in that language. The as cast yields null if Fetch does not
        // return a List, which GetAllPageViewModels treats as no pages.
        return (await pageRepo.Query
            .Where(x => x.IsStartPage && x.LanguageId == currentLanguageId)
            .Fetch()) as List<PageEntity>;
    }


    private async Task<List<PageEntity>> GetPageEntitiesInLanguage(Language language)
    {
        DbConnection userConnection = await _userService.GetUserConnection();
        IEntityRepository<PageEntity> userRepository = userConnection.SynchronizationEntityManager.RepositoryFor<PageEntity>();
        return (await userRepository.Query
            .Where(x => x.IsStartPage && x.LanguageId == language.LanguageId)
            .Fetch()) as List<PageEntity>;
    }


    /// <summary>
    /// Resolves each entity's page type with its own query, so three entities cost three type
    /// lookups; the output keeps the input order.
    /// </summary>
    private async Task<List<Page>> ConvertToPage(List<PageEntity> pageEntities)
    {
        List<Page> pages = new List<Page>();

        foreach (PageEntity pageEntity in pageEntities)
        {
            PageType pageType = await GetPageType(pageEntity.PageTypeId);
            pages.Add(new Page()
            {
                PageType = pageType,
                BackgroundImageId = pageEntity.BackgroundImageId,
                IsStartPage = pageEntity.IsStartPage,
                LanguageId = pageEntity.LanguageId,
                Name = pageEntity.Name,
                Id = pageEntity.Id,
            });
        }

        return pages;
    }


    private async Task<PageType> GetPageType(Guid typeId)
    {
        DbConnection userConnection = await _userService.GetUserConnection();
        IEntityRepository<PageTypeEntity> pageTypeRepo = userConnection.SynchronizationEntityManager.RepositoryFor<PageTypeEntity>();
        PageTypeEntity? pageTyp = (await pageTypeRepo.Query
            .Where(x => x.Id == typeId)
            .Fetch())
            .FirstOrDefault();


        // Matching is exact and case-sensitive, so a missing type row or a name like "Systems"
        // maps to NotDeclared.
        return pageTyp?.Name switch
        {
            "systems" => PageType.Systems,
            "services" => PageType.Services,
            "topics" => PageType.Topics,
            "references" => PageType.References,
            "about" => PageType.About,
            _ => PageType.NotDeclared,
        };
    }


    /// <summary>
    /// Leaves both image properties untouched when the page has no background image; otherwise the
    /// tile image and the background use the same resolved path.
    /// </summary>
    private async Task SetBackgroundImageSourceToTileIfExists(Page page, TileViewModelBase tileViewModel)
    {
        if (page.BackgroundImageId != null)
        {
            tileViewModel.BackgroundImageSource = await _sollalorBlobService.GetImagePathFromBlobId((Guid)page.BackgroundImageId);
            tileViewModel.ImageSource = tileViewModel.BackgroundImageSource;
        }
    }


    /// <summary>
    /// Returns Guid.Empty when no page has the id or the page has no background image, so
    /// Guid.Empty stands for no image.
    /// </summary>
    public async Task<Guid> GetBackgroundImageFromPage(Guid? childPageId)
    {
        DbConnection userConnection = await _userService.GetUserConnection();
        IEntityRepository<PageEntity> pageRepo = userConnection.SynchronizationEntityManager.RepositoryFor<PageEntity>();
        PageEntity? page = (await pageRepo.Query
            .Where(x => x.Id == childPageId)
            .Fetch())
            .FirstOrDefault();

        if (page != null && page.BackgroundImageId != null)
        {
            return (Guid)page.BackgroundImageId;
        }

        return Guid.Empty;
    }
}
