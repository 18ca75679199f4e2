/*
 * Loads the feature rows for a set of benefit categories from the user's synchronized SQLite
 * database in one parameterized query and wraps each row in a BenefitCategoryFeature model.
 */
using TalroVia.Core.Shared.Database.Models.Benefit;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Synchronization.Services.User;
using Prinonor.Common.Sqlite.Extensions;

namespace TalroVia.Core.Pages.Tiles.Benefits;

public class BenefitCategoryFeatureService : IBenefitCategoryFeatureService
{
    private readonly IUserService _userService;

    public BenefitCategoryFeatureService(IUserService userService)
    {
        _userService = userService;
    }

    public async Task<List<BenefitCategoryFeature>> GetBenefitCategoryFeaturesFromDatabase(List<BenefitCategory> categories)
    {
        var connection = await _userService.GetUserConnection();
        var benefitCategoryFeatureMapping = connection.SynchronizationConnection.GetMapping<BenefitCategoryFeatureEntity>();
        // Table and column names come from the ORM mapping, so the SQL follows the entity's mapped
        // names rather than hard-coded ones.
        var benefitCategoryFeatureId = benefitCategoryFeatureMapping.ColumnNameFromPropertyName(nameof(BenefitCategoryFeatureEntity.BenefitCategoryId));
        // Ids are sent as strings boxed to object so they bind as positional parameters and are
        // compared as text.
        var categoryIds = categories.Select(x => (object)x.Id.ToString()).ToArray();
        // One "?" per id, so three categories give "?,?,?"; an empty list gives "IN ()" with no
        // parameters.
        var placeholders = string.Join(",", categoryIds.Select(_ => "?"));
        var query = $"SELECT * FROM {benefitCategoryFeatureMapping.TableName} WHERE {benefitCategoryFeatureId} IN ({placeholders})";

        var result = await connection.Connection.QueryAsync<BenefitCategoryFeatureEntity>(query, categoryIds);
        return result.Select(benefitFeat => new BenefitCategoryFeature(benefitFeat)).ToList();
    }
}
