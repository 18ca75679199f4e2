/*
 * Contract for loading from the database the categories that belong to the given benefits.
 */
using TalroVia.Core.Shared.Database.Models.Benefit;

namespace TalroVia.Core.Pages.Tiles.Benefits
{
    public interface IBenefitCategoryService
    {
        public Task<List<BenefitCategory>> GetBenefitCategoriesFromDatabase(List<Benefit> benefits);
    }
}
