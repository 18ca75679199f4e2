/*
 * Reads the name/value feature rows stored for one product from the current user's synchronized
 * database. It copies each row into a ProductFeatures object in the order the query returns them.
 */
using TalroVia.Core.Shared.Database.Models.Product;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;

namespace TalroVia.Core.Pages.Tiles.Products
{
	public class ProductFeatureService : IProductFeatureService
	{
		private readonly IUserService _userService;

		public ProductFeatureService(IUserService userService)
		{
			_userService = userService;
		}

		public async Task<List<ProductFeatures>> GetFeaturesForProduct(Guid productId)
		{
			DbConnection connection = await _userService.GetUserConnection();
			IEntityRepository<ProductFeaturesEntity> productFeatureRepo = connection.SynchronizationEntityManager.RepositoryFor<ProductFeaturesEntity>();

			// Rows are matched on ProductId, which is the product's own Id and not the tile Id
			// used by the product lookups.
			List<ProductFeaturesEntity>? features = await productFeatureRepo.Query.Where(x => x.ProductId == productId).Fetch() as List<ProductFeaturesEntity>;

			return features.ConvertAll(x => new ProductFeatures { name = x.Name, value = x.Value });
		}
	}
}
