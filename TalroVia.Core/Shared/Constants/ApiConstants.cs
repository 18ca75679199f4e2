/*
 * Relative REST endpoint paths, one per resource, covering pages, tiles, products, popups,
 * references, benefits, galleries and more. The first five paths have no leading slash, and the
 * rest begin with one.
 */
namespace TalroVia.Core.Shared.Constants
{
    public static class ApiConst
    {
        public const string Blobs = "api/blobs";

        public const string Languages = "api/languages";

        public const string Pages = "api/pages";

        public const string TileTypes = "api/tile-types";

        public const string Tiles = "api/tiles";

        public const string ProductFeatures = "/api/product-features";

        public const string Product = "/api/products";

        public const string Popups = "/api/popups";

        public const string PageTypes = "/api/page-types";

        /// <summary>
        /// Reference endpoints: the reference itself plus its features, images and products.
        /// </summary>
        public const string References = "/api/references";
        public const string ReferenceFeatures = "/api/reference-features";
        public const string ReferenceImages = "/api/reference-images";
        public const string ReferenceProducts = "/api/reference-products";

        /// <summary>
        /// Benefit endpoints for benefits, their categories and the features of those categories.
        /// </summary>
        public const string Benefit = "/api/benefits";
        public const string BenefitCategory = "/api/benefit-categories";
        public const string BenefitCategoryFeature = "/api/benefit-category-features";

        public const string Gallery = "/api/galleries";
    }
}
