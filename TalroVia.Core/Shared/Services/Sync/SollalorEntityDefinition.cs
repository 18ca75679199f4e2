using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Synchronization.Models.Database.Blob;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Entity;

namespace TalroVia.Core.Shared.Services.Sync
{
    public class SollalorEntityDefinition : BaseAppEntityDefinition
    {
        public SollalorEntityDefinition(IHttpClientProvider clientProvider) : base(clientProvider)
        {
        }

        public override void SetupEntities()
        {
            // Blobs
            Add<Blob>(_httpClient, "api/blobs");

            // App Db
            Add<LanguageEntity>(_httpClient, "api/languages");
            Add<PageEntity>(_httpClient, "api/pages");
            Add<TileEntity>(_httpClient, "api/tiles");
            Add<TileTypeEntity>(_httpClient, "api/tile-types");
            Add<PageTypeEntity>(_httpClient, "/api/page-types");
            Add<ProductEntity>(_httpClient, "/api/products");
            Add<PopupEntity>(_httpClient, "/api/popups");
            Add<ProductFeaturesEntity>(_httpClient, "/api/product-features");
            Add<ReferenceEntity>(_httpClient, "/api/references");
            Add<ReferenceFeatureEntity>(_httpClient, "/api/reference-features");
            Add<ReferenceProductEntity>(_httpClient, "/api/reference-products");
            Add<ReferenceImageEntity>(_httpClient, "/api/reference-images");
            Add<BenefitEntity>(_httpClient, "/api/benefits");
            Add<BenefitCategoryEntity>(_httpClient, "/api/benefit-categories");
            Add<BenefitCategoryFeatureEntity>(_httpClient, "/api/benefit-category-features");
            Add<GalleryEntity>(_httpClient, "/api/galleries");
        }
    }
}
