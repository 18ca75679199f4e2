/*
 * Contract for loading from the database the features that belong to the given benefit categories.
 */
using TalroVia.Core.Shared.Database.Models.Benefit;

namespace TalroVia.Core.Pages.Tiles.Benefits
{
    public interface IBenefitCategoryFeatureService
    {
        public Task<List<BenefitCategoryFeature>> GetBenefitCategoryFeaturesFromDatabase(List<BenefitCategory> categories);
    }
}
