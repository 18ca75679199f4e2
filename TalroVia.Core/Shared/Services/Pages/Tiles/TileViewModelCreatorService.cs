/*
 * Turns database tile records into the view models a page displays, choosing a view model kind per
 * tile type. ConvertTilesToViewModel walks the records in order, dispatches each through
 * CreateTileBasedOnType, and keeps only results that pass the validity checks, so null results
 * from unsupported or empty cases simply vanish. Every concrete builder ends in
 * InitializeViewModel, which copies the shared fields and resolves images through TileMediaHelper.
 * Link tile types do not build from their own record: they look up a tile of another type with the
 * same ApiId in the app store's current language and build from that.
 */
using System.Collections.ObjectModel;
using TalroVia.Core.Pages;
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Pages.Tiles.Benefits;
using TalroVia.Core.Pages.Tiles.Comparison;
using TalroVia.Core.Pages.Tiles.Gallery;
using TalroVia.Core.Pages.Tiles.Products;
using TalroVia.Core.Pages.Tiles.References;
using TalroVia.Core.Shared.Contracts;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Database.Models.Product;
using TalroVia.Core.Shared.Services.Pages.Tiles.Media;
using WebViewContent = TalroVia.Core.Pages.Popups.PopupContent.WebViewContent;

namespace TalroVia.Core.Shared.Services.Pages.Tiles;

public class TileViewModelCreatorService : ITileViewModelCreatorService
{
    private readonly ISollalorBlobService _sollalorBlobService;
    private readonly IComparisonTileService _comparisonTileService;
    private readonly IBenefitTileService _benefitTileService;
    private readonly IReferencesTileService _referenceTileService;
    private readonly IGalleryTileService _galleryTileService;
    private readonly IProductDetailTileService _productDetailTileService;
    private readonly IPageConnectionService _pageConnectionService;
    /// <summary>
    /// Read for the current language in link lookups and handed to every navigation tile.
    /// </summary>
    private readonly IAppStore _appStore;

    /// <summary>
    /// Every dependency is required; a null one throws ArgumentNullException at construction rather
    /// than later during tile creation.
    /// </summary>
    public TileViewModelCreatorService(
        ISollalorBlobService sollalorBlobService,
        IComparisonTileService comparisonTileService, 
        IBenefitTileService benefitTileService, 
        IReferencesTileService referencesTileService, 
        IGalleryTileService galleryTileService, 
        IProductDetailTileService productDetailTileService, 
        IPageConnectionService pageConnectionService, 
        IAppStore appStore)
    {
        _sollalorBlobService = sollalorBlobService ?? throw new ArgumentNullException();
        _comparisonTileService = comparisonTileService ?? throw new ArgumentNullException();
        _benefitTileService = benefitTileService ?? throw new ArgumentNullException();
        _referenceTileService = referencesTileService ?? throw new ArgumentNullException();
        _galleryTileService = galleryTileService ?? throw new ArgumentNullException("GalleryTileService darf nicht null sein");
        _productDetailTileService = productDetailTileService ?? throw new ArgumentNullException();
        _pageConnectionService = pageConnectionService ?? throw new ArgumentNullException();
        _appStore = appStore ?? throw new ArgumentNullException();
    }
    
    /// <summary>
    /// Output order follows the input list minus rejected tiles, and an empty list gives an empty
    /// collection. Each tile is awaited before the next starts, so creation runs one tile at a
    /// time.
    /// </summary>
    public async Task<ObservableCollection<ITile>> ConvertTilesToViewModel(List<Tile> tiles, TileViewModelBase parent, ITileService tileService)
    {
        ObservableCollection<ITile> tileViewModels = new ObservableCollection<ITile>();

        foreach (Tile tile in tiles)
        {
            ITile createdTile = await CreateTileBasedOnType(tile, parent, tileService);

            if (IsCreatedTileValid(createdTile, parent))
            {
                tileViewModels.Add(createdTile);
            }
        }

        return tileViewModels;
    }

    /// <summary>
    /// The type check runs first because it is the one that handles a null tile; the content check
    /// reads Headline and ImageSource and would fail on null.
    /// </summary>
    private bool IsCreatedTileValid(ITile createdTile, TileViewModelBase parent)
    {
        if (!IsCreatedTileTypeValid(createdTile, parent))
        {
            return false;
        }
        
        return IsCreatedTileContentValid(createdTile);
    }
    
    private bool IsCreatedTileContentValid(ITile createdTile)
    {
        // A tile needs at least a headline or an image. For example, a tile with an empty Name and
        // no resolved image is dropped, but the detail popup survives an empty name because it
        // always receives a fixed icon path.
        if (string.IsNullOrEmpty(createdTile.Headline) && string.IsNullOrEmpty(createdTile.ImageSource))
        {
            return false;
        }

        return true;
    }

    private bool IsCreatedTileTypeValid(ITile createdTile, TileViewModelBase parent)
    {
        if (createdTile == null)
        {
            return false;
        }

        // Children of a parent whose type is System are all rejected, as are tiles whose own type
        // is SidePanel. A System record itself becomes a ProductTileViewModel that keeps the
        // System type, so it passes here unless its parent is also System.
        if (parent.TileType?.type == TileTypeEnum.System || createdTile.TileType?.type == TileTypeEnum.SidePanel)
        {
            return false;
        }

        return true;
    }
    
    private async Task<ITile> CreateTileBasedOnType(Tile tile, TileViewModelBase parent, ITileService tileService)
    {
        // Benefits and SidePanel map to null, and any unlisted type falls back to a web popup on
        // tile.Url; the null results are removed by IsCreatedTileValid.
        return tile.TileType.type switch
        {
            TileTypeEnum.Page => await CreateNavigationTile(tile, parent, tileService),
            TileTypeEnum.System => await CreateSidePanelTileViewModel(tile, parent, tileService),
            TileTypeEnum.File => await CreatePDFPopupViewModel(tile, parent),
            TileTypeEnum.Url =>  await CreatePopupViewModel(tile, parent),
            TileTypeEnum.SampleCorner =>  await CreatePopupViewModel(tile, parent),
            TileTypeEnum.Benefits => null,
            TileTypeEnum.SidePanel => null,
            TileTypeEnum.Reference => await CreateReferencesPopupViewModel(tile, parent),
            TileTypeEnum.ReferencePage => await CreateNavigationTile(tile, parent, tileService),
            TileTypeEnum.Details => await CreateDetailPopupViewModel(tile, parent),
            TileTypeEnum.PanelPage => await CreateSidePanelTileViewModel(tile, parent, tileService),
            TileTypeEnum.ProductLink => await CreateProductLinkTile(tile, parent, tileService),
            TileTypeEnum.CategoryLink => await CreateReferenceLinkTile(tile, parent, tileService),
            TileTypeEnum.PageLink => await CreatePageLink(tile, parent, tileService),
            TileTypeEnum.Gallery => await CreateGalleryViewModel(tile, parent, tileService),
            _ => await CreateDummyPopup(tile, parent)
        };
    }

    /// <summary>
    /// Copies the shared fields from the record and then resolves images. The background id must be
    /// stored before the last call, because that call reads it back from the view model. A missing
    /// ImageId becomes Guid.Empty, and Headline and TileType overwrite whatever the caller set
    /// earlier.
    /// </summary>
    private async Task InitializeViewModel(Tile tile, TileViewModelBase parent, TileViewModelBase viewModelToInitialize)
    {
        TileMediaHelper tileMediaHelper = new TileMediaHelper(_sollalorBlobService);
        
        viewModelToInitialize.Headline = tile.Name;
        viewModelToInitialize.Parent = parent;
        viewModelToInitialize.ImageId = tile.ImageId != null ? tile.ImageId.Value : Guid.Empty;
        viewModelToInitialize.backgroundImageId = await _pageConnectionService.GetBackgroundImageFromPage(tile.ChildPageId);
        viewModelToInitialize.Id = tile.Id;
        viewModelToInitialize.ChildPageId = tile.ChildPageId;
        viewModelToInitialize.TileType = tile.TileType;
        await tileMediaHelper.SetImageSourceToTileIfExists(tile, viewModelToInitialize);
        await tileMediaHelper.SetBackgroundImageSourceToTileIfExists(viewModelToInitialize.backgroundImageId, viewModelToInitialize);
    }
    
    private async Task<NavigationTileViewModel?> CreateNavigationTile(Tile tile, TileViewModelBase parent, ITileService tileService)
    {
        // Type is copied from the parent view model rather than taken from the record.
        NavigationTileViewModel navViewModel = new NavigationTileViewModel(_comparisonTileService, _benefitTileService, tileService, _appStore) { Type = parent.Type};
        
        await InitializeViewModel(tile, parent, navViewModel);
        
        return navViewModel;
    }

    private async Task<ProductTileViewModel?> CreateSidePanelTileViewModel(Tile tile, TileViewModelBase parent, ITileService tileService)
    {
        // Description is set only here; InitializeViewModel later sets TileType to the same record
        // value again.
        ProductTileViewModel productTileViewModel = new ProductTileViewModel(tileService) { Description = tile.Description, TileType = tile.TileType };
        
        await InitializeViewModel(tile, parent, productTileViewModel);
        
        return productTileViewModel;
    }
    
    private async Task<PopupTileViewModel<WebViewContent>> CreateDummyPopup(Tile tile, TileViewModelBase parent)
    {
        WebViewContent webViewContent = new WebViewContent();
        webViewContent.Url = tile.Url;
        
        PopupTileViewModel<WebViewContent> popupViewModel = new PopupTileViewModel<WebViewContent>(webViewContent, _referenceTileService);
    
        await InitializeViewModel(tile, parent, popupViewModel);
    
        return popupViewModel;
    }

    private async Task<PopupTileViewModel<WebViewContent>> CreatePDFPopupViewModel(Tile tile, TileViewModelBase parent)
    {
        TileMediaHelper tileMediaHelper = new TileMediaHelper(_sollalorBlobService);

        string mimeType = "";

        // Without a FileId the mime type stays empty and both URLs below become string.Empty,
        // since SetFileContentToTileIfExists returns that for a missing file.
        if (tile.FileId != null)
        {
            mimeType = await _sollalorBlobService.GetBlobMimeType((Guid)tile.FileId);
        }
        
        WebViewContent webViewContent = new WebViewContent();
        webViewContent.Url = await tileMediaHelper.SetFileContentToTileIfExists(tile);
        webViewContent.WebViewData = new WebViewContentData();
        webViewContent.WebViewData.MimeType = mimeType;
        // Both URL fields receive the same path; each call asks the blob service again.
        webViewContent.WebViewData.Url = await tileMediaHelper.SetFileContentToTileIfExists(tile);
        
        PopupTileViewModel<WebViewContent> popupViewModel = new PopupTileViewModel<WebViewContent>(webViewContent, _referenceTileService);
        await InitializeViewModel(tile, parent, popupViewModel);
        return popupViewModel;
    }

    private async Task<PopupTileViewModel<WebViewContent>> CreatePopupViewModel(Tile tile, TileViewModelBase parent)
    {
        WebViewContent
            webViewContent = new WebViewContent() { Url = tile.Url };
        PopupTileViewModel<WebViewContent> popupViewModel = new PopupTileViewModel<WebViewContent>(webViewContent, _referenceTileService);
        
        await InitializeViewModel(tile, parent, popupViewModel);
        return popupViewModel;
    }

    private async Task<PopupTileViewModel<ReferenceContentViewModel>> CreateReferencesPopupViewModel(Tile tile, TileViewModelBase parent)
    {
        // Content takes its Id and Name from the reference record, not the tile, and a null
        // reference name becomes an empty headline.
        Shared.Database.Models.Reference.Reference reference = await _referenceTileService.GetReferenceFromTile(tile);
        
        ReferenceContentViewModel referenceContent = new ReferenceContentViewModel()
        {
            Id = reference.Id,
            Headline = reference.Name ?? ""
            
        };
        
        PopupTileViewModel<ReferenceContentViewModel> popupViewModel = new PopupTileViewModel<ReferenceContentViewModel>(referenceContent, _referenceTileService);
        await InitializeViewModel(tile, parent, popupViewModel);

        return popupViewModel;
    }

    private async Task<PopupTileViewModel<GalleryContentViewModel>> CreateGalleryViewModel(Tile tile, TileViewModelBase parent, ITileService tileService)
    {
        Shared.Database.Models.Gallery.Gallery gallery = await _galleryTileService.GetGalleryFromTile(tile);
        
        // Unlike references, gallery content uses the tile's own Id and Name.
        GalleryContentViewModel galleryContent = new GalleryContentViewModel()
        {
            Id = tile.Id,
            Headline = tile.Name ?? ""
        };
    
        // This popup passes null as the second argument and the gallery service as a third.
        PopupTileViewModel<GalleryContentViewModel> popupViewModel = new PopupTileViewModel<GalleryContentViewModel>(galleryContent, null, _galleryTileService);
        await InitializeViewModel(tile, parent, popupViewModel);

        return popupViewModel;
    }

    private async Task<PopupTileViewModel<ProductDetailContent>?> CreateDetailPopupViewModel(Tile tile, TileViewModelBase parent)
    {
        // Features are keyed by the parent's Id, so a detail tile shows the owning product's
        // features; with none, null is returned and the tile is dropped.
        List<ProductFeatures> features = await _productDetailTileService.GetDetailsForProduct(parent.Id);
        if (features.Count <= 0) return null;
        
        ProductDetailContent productDetailContent = new ProductDetailContent()
        {
            ProductFeatures = new ObservableCollection<ProductFeatures>(features),
            ProductName = parent.Headline
        };
        
        PopupTileViewModel<ProductDetailContent> popupViewModel =
            new PopupTileViewModel<ProductDetailContent>(productDetailContent, _referenceTileService);
        await InitializeViewModel(tile, parent, popupViewModel);

        // Set after InitializeViewModel so this fixed asset path overrides any image resolved from
        // the tile's ImageId.
        popupViewModel.ImageSource = "/Assets/Icons/2022-06-14_Icon_Leistungseigenschaften_Zeichenfläche_1.png";

        return popupViewModel;
    }

    private async Task<ProductTileViewModel?> CreateProductLinkTile(Tile tile, TileViewModelBase parent, ITileService tileService)
    {
        // Builds from the first PanelPage tile sharing this tile's ApiId in the current language,
        // so the result carries that tile's name, images and Id while keeping this tile's parent;
        // no match yields null.
        List<Tile>? productTileList = await GetTileListOfTypeInCurrentLanguage(tile, TileTypeEnum.PanelPage, tileService);
        
        if(productTileList == null || productTileList.Count <= 0) return null;

        Tile? productLinkTile = productTileList.FirstOrDefault();

        if (productLinkTile == null) return null;
        
        return await CreateSidePanelTileViewModel(productLinkTile, parent, tileService);
    }
    
    private async Task<NavigationTileViewModel?> CreateReferenceLinkTile(Tile tile, TileViewModelBase parent, ITileService tileService)
    {
        // Same lookup as product links but for Page tiles, producing a navigation tile from the
        // first match.
        List<Tile>? referenceTileList = await GetTileListOfTypeInCurrentLanguage(tile, TileTypeEnum.Page, tileService);
        
        if(referenceTileList == null || referenceTileList.Count <= 0) return null;

        Tile? referenceTile = referenceTileList.FirstOrDefault();

        if (referenceTile == null) return null;
        
        return await CreateNavigationTile(referenceTile, parent, tileService);
    }

    private async Task<NavigationTileViewModel?> CreatePageLink(Tile tile, TileViewModelBase parent, ITileService tileService)
    {
        // Identical to the category-link path: the first Page tile with a matching ApiId in the
        // current language, or null.
        List<Tile>? pageTileList = await GetTileListOfTypeInCurrentLanguage(tile, TileTypeEnum.Page, tileService);
        
        if(pageTileList == null || pageTileList.Count <= 0) return null;

        Tile? pageTile = pageTileList.FirstOrDefault();

        if (pageTile == null) return null;
        
        return await CreateNavigationTile(pageTile, parent, tileService);
    }

    private async Task<List<Tile>?> GetTileListOfTypeInCurrentLanguage(Tile tile, TileTypeEnum tileTypeEnum, ITileService tileService)
    {
        Language lang = _appStore.CurrentLanguage;
        // Returns null, which callers treat like an empty result, when the tile has no ApiId or no
        // language is selected.
        if (tile.ApiId == null || lang == null) return null;

        return await tileService.GetTileFromLangIdAndApiIdAndTileType(lang.LanguageId, tile.ApiId.Value, tileTypeEnum);
    }
}
