/*
 * Registers the app's synchronizable entity types with the base definition, pairing each type with
 * an API endpoint constant and the HTTP client held by the base class.
 */
using TalroVia.Core.Shared.Constants;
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

        /// <summary>
        /// Blob is registered apart from the content entities; the rest are the app database
        /// tables, each mapped to its own endpoint constant, so adding a synced table means adding
        /// one Add call here with its model type and endpoint.
        /// </summary>
        public override void SetupEntities()
        {
            // Blobs
            Add<Blob>(_httpClient, ApiConst.Blobs);

            // App Db
            Add<LanguageEntity>(_httpClient, ApiConst.Languages);
            Add<PageEntity>(_httpClient, ApiConst.Pages);
            Add<TileEntity>(_httpClient, ApiConst.Tiles);
            Add<TileTypeEntity>(_httpClient, ApiConst.TileTypes);
            Add<PageTypeEntity>(_httpClient, ApiConst.PageTypes);
            Add<ProductEntity>(_httpClient, ApiConst.Product);
            Add<PopupEntity>(_httpClient, ApiConst.Popups);
            Add<ProductFeaturesEntity>(_httpClient, ApiConst.ProductFeatures);
            Add<ReferenceEntity>(_httpClient, ApiConst.References);
            Add<ReferenceFeatureEntity>(_httpClient, ApiConst.ReferenceFeatures);
            Add<ReferenceProductEntity>(_httpClient, ApiConst.ReferenceProducts);
            Add<ReferenceImageEntity>(_httpClient, ApiConst.ReferenceImages);
            Add<BenefitEntity>(_httpClient, ApiConst.Benefit);
            Add<BenefitCategoryEntity>(_httpClient, ApiConst.BenefitCategory);
            Add<BenefitCategoryFeatureEntity>(_httpClient, ApiConst.BenefitCategoryFeature);
            Add<GalleryEntity>(_httpClient, ApiConst.Gallery);
        }
    }
}
