/*
 * Builds the feature list for a product detail tile. It looks up the product linked to the tile,
 * then loads that product's features. It returns an empty list when there is no product or when
 * every feature value is null or empty, so callers never receive a list made up only of blank
 * features.
 */
using TalroVia.Core.Shared.Database.Models.Product;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalroVia.Core.Pages.Tiles.Products
{
	public class ProductDetailTileService : IProductDetailTileService
	{
		private readonly IProductFeatureService _productFeatureService;
		private readonly IProductService _productService;

		public ProductDetailTileService(IProductFeatureService productFeatureService, IProductService productService)
		{
			_productFeatureService = productFeatureService;
			_productService = productService;
		}

		public async Task<List<ProductFeatures>> GetDetailsForProduct(Guid parentTileId)
		{
			Product? product = await _productService.GetProductById(parentTileId);
			if (product == null) return new List<ProductFeatures>();

			List<ProductFeatures> productFeatures = await _productFeatureService.GetFeaturesForProduct(product.Id);
			if (!IsAtLeastOneFeatureWithAValueExisting(productFeatures)) return new List<ProductFeatures>();
			return productFeatures;
		}

		private bool IsAtLeastOneFeatureWithAValueExisting(List<ProductFeatures> features)
		{
			// A null or empty list counts as having no valued feature; values "" and "12" pass
			// because one of them is non-empty.
			if (features == null || !(features.Count > 0)) return false;
			return features.Any(x => !string.IsNullOrEmpty(x.value));
		}
	}
}
