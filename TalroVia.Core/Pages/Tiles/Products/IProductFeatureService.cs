/*
 * Contract for loading the feature entries of a product by its id.
 */
using TalroVia.Core.Shared.Database.Models.Product;

namespace TalroVia.Core.Pages.Tiles.Products
{
    public interface IProductFeatureService
    {
        Task<List<ProductFeatures>> GetFeaturesForProduct(Guid productId);
    }
}
