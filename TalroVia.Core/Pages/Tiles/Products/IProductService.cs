/*
 * Contract for loading the products behind tiles for a comparison, and a single product by id.
 */
using TalroVia.Core.Shared.Database.Models.Product;

namespace TalroVia.Core.Pages.Tiles.Products
{
    public interface IProductService
    {
        public Task<List<Product>> GetProductsForComparison(List<ITile> tile);

        public Task<Product> GetProductById(Guid tileId);
    }
}
