/*
 * Contract for loading the product feature entries for a parent tile's id.
 */
using TalroVia.Core.Shared.Database.Models.Product;

namespace TalroVia.Core.Pages.Tiles.Products
{
    public interface IProductDetailTileService
    {
        Task<List<ProductFeatures>> GetDetailsForProduct(Guid parentTileId);

    }
}
