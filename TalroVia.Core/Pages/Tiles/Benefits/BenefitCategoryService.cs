/*
 * Fetches every category row belonging to any of the given benefits from the user's synchronized
 * database in a single query and wraps each row in a BenefitCategory model.
 */
using TalroVia.Core.Shared.Database.Models.Benefit;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Synchronization.Services.User;
using Prinonor.Common.Sqlite.Extensions;

namespace TalroVia.Core.Pages.Tiles.Benefits;

public class BenefitCategoryService : IBenefitCategoryService
{
    private readonly IUserService _userService;

    public BenefitCategoryService(IUserService userService)
    {
        _userService = userService;
    }

    public async Task<List<BenefitCategory>> GetBenefitCategoriesFromDatabase(List<Benefit> benefits)
    {
        var connection = await _userService.GetUserConnection();
        // Benefit ids become strings boxed to object so they fill the positional placeholders
        // built below, one per benefit.
        var benefitIds = benefits.Select(x => (object)x.Id.ToString()).ToArray();
        var benefitCategoryMapping = connection.SynchronizationConnection.GetMapping<BenefitCategoryEntity>();
        var benefitCategoryId = benefitCategoryMapping.ColumnNameFromPropertyName(nameof(BenefitCategoryEntity.BenefitId));
        // Two benefits give "?,?"; placeholder count and argument count always match because both
        // come from the same array.
        var placeholders = string.Join(",", benefitIds.Select(_ => "?"));
        var query = $"SELECT * FROM {benefitCategoryMapping.TableName} WHERE {benefitCategoryId} IN ({placeholders})";

        var result = await connection.Connection.QueryAsync<BenefitCategoryEntity>(query, benefitIds);
        return result.Select(benefitCateg => new BenefitCategory(benefitCateg)).ToList();
    }
}
