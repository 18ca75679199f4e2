/*
 * Builds Product objects from product rows linked to tiles, one at a time by tile or as a set for
 * comparison. For comparison, one SQL query reads the rows for all tiles, and each row is paired
 * with its tile, given its features and given the tile's image. Products without any feature value
 * are then dropped. The rest are padded so each lists every feature name seen across the set,
 * sorted by name.
 */
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Database.Models.Product;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.Common.Sqlite.Database;
using Prinonor.EntityModel.Generics;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.User;
using System.Collections.Immutable;
using System.Collections.ObjectModel;

namespace TalroVia.Core.Pages.Tiles.Products
{
	public class ProductService : IProductService
	{
		private readonly IUserService _userService;
		private readonly IProductFeatureService _productFeatureService;
		public ProductService(IUserService userService, IProductFeatureService productFeatureService)
		{
			_userService = userService;
			_productFeatureService = productFeatureService;
		}

		/// <summary>
		/// The steps must run in this order, because padding needs the fully converted list to know
		/// every feature name.
		/// </summary>
		public async Task<List<Product>> GetProductsForComparison(List<ITile> tiles)
		{
			List<ProductEntity> matchingProductEntities = await GetProductsFromDatabase(tiles);
			List<Product> matchingProducts = await ConvertEntitiesToProducts(matchingProductEntities, tiles);
			matchingProducts = FillProductsWithoutAllFeaturesToMatchMaxFeatureCount(matchingProducts);
			return matchingProducts;
		}
		private async Task<List<ProductEntity>> GetProductsFromDatabase(List<ITile> tiles)
		{
			DbConnection connection = await _userService.GetUserConnection();
			// One "?" is made per tile, so three tiles give "?,?,?". The tile Ids are passed as
			// strings and bind positionally to these placeholders.
			string placeholders = string.Join(",", tiles.Select(x => "?"));
			object[] tileIds = tiles.Select(x => (object)x.Id.ToString()).ToArray();
			string query = $"SELECT * FROM ProductEntity WHERE TileId IN ({placeholders})";
			return (await connection.Connection.QueryAsync<ProductEntity>(query, tileIds)).ToList();
		}

		private async Task<List<ProductFeatures>> GetFeaturesForProduct(ProductEntity product)
		{
			return await _productFeatureService.GetFeaturesForProduct(product.Id);
		}

		private async Task<List<Product>> ConvertEntitiesToProducts(List<ProductEntity> productEntities, List<ITile> tiles)
		{
			List<Product> products = new List<Product>();
			foreach (ProductEntity productEntity in productEntities)
			{
				// Rows whose TileId matches none of the given tiles are skipped, and when tiles
				// share an Id the first one is used.
				ITile? tile = tiles.Where(x => x.Id == productEntity.TileId).FirstOrDefault();
				if (tile != null)
				{
					Product product = await ConvertSingleEntityToProduct(productEntity, tile);
					products.Add(product);
				}
			}
			return products;
		}

		private List<Product> FillProductsWithoutAllFeaturesToMatchMaxFeatureCount(List<Product> products)
		{
			products = RemoveProductsFromListWithoutAnyFeatureValues(products);
			// DistinctBy keeps the first feature seen for each name, and only that feature's name
			// is used below.
			List<ProductFeatures> distinctFeatures = products.SelectMany(x => x.Features).DistinctBy(x => x.name).ToList();

			foreach (Product product in products)
			{
				foreach (ProductFeatures feature in distinctFeatures)
				{
					CreateEmptyEntryForMissingProductFeature(product, feature);
					// Sorting and de-duplicating by name gives every product the same layout. A
					// with {Weight} and B with {Color} both end up as Color, Weight, with the
					// added entry blank. The collection is replaced, so any old reference to it
					// sees no further changes.
					product.Features = new ObservableCollection<ProductFeatures>(product.Features.OrderBy(x => x.name).DistinctBy(x => x.name).ToList());
				}
			}
			return products;
		}

		private async Task<Product?> ConvertSingleEntityToProduct(ProductEntity? productEntity, ITile? tile = null)
		{
			if (productEntity == null) return null;
			List<ProductFeatures>? features = await GetFeaturesForProduct(productEntity);
			Product product = new Product
			{
				Id = productEntity.Id,
				Name = productEntity.Name.Trim(),
				Features = new ObservableCollection<ProductFeatures>(features),

			};
			AddImageSourceToProductIfExists(product, tile);
			return product;
		}
		private List<Product> RemoveProductsFromListWithoutAnyFeatureValues(List<Product> products)
		{
			// A product is dropped when its features are null, empty, or have only null or empty
			// values. RemoveAll also alters the caller's list in place.
			List<Product> productsWithoutFeatureValues = products.Where(x => x.Features == null || x.Features.All(c => string.IsNullOrEmpty(c.value)) || x.Features.Count == 0).ToList();
			products.RemoveAll(x => productsWithoutFeatureValues.Contains(x));
			return products;
		}
		private static void CreateEmptyEntryForMissingProductFeature(Product product, ProductFeatures feature)
		{
			ProductFeatures existingFeature = product.Features.FirstOrDefault(x => x.name == feature.name);
			if (existingFeature == null)
			{
				product.Features.Add(new ProductFeatures
				{
					name = feature.name,
					value = "",
				});
			}
		}

		public async Task<Product?> GetProductById(Guid tileId)
		{
			DbConnection connection = await _userService.GetUserConnection();
			IEntityRepository<ProductEntity> productRepo = connection.SynchronizationEntityManager.RepositoryFor<ProductEntity>();

			// Only the first row for the tile is used. No tile is passed on, so this product gets
			// no ImageSource.
			ProductEntity? product = (await productRepo.Query.Where(x => x.TileId == tileId).Fetch()).FirstOrDefault();

			return await ConvertSingleEntityToProduct(product);
		}

		private void AddImageSourceToProductIfExists(Product product, ITile tile)
		{
			if (tile == null) return;
			product.ImageSource = tile.ImageSource;
		}
	}
}
