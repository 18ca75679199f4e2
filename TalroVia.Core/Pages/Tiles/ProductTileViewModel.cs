/*
 * A product tile. Invoking it opens the detail page with the tile itself as context.
 * InitializeProductDetailView loads its child tiles once, with IsBusy set during the load.
 */
using TalroVia.Core.Shared.Services;
using System.Threading.Tasks;

namespace TalroVia.Core.Pages.Tiles;

public class ProductTileViewModel : TileViewModelBase
{
    public string Description { get; set; } = string.Empty;

    public string SubHeadline { get; set; } = string.Empty;

    public ProductTileViewModel(ITileService tileService)
    {
        _tileService = tileService;
    }

    public override void InvokeAction()
    {
        SelectedTile = this;
        // Passing this as the parameter gives the detail page this tile's data and children.
        NavigateTo<DetailViewModel>(parameter: this);
    }

    public async Task InitializeProductDetailView()
    {
        IsBusy = true;
        await FetchTilesIfDontExist();
        IsBusy = false;
    }
}
