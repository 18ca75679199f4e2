/*
 * Builds the benefits popup tile for one tile id. It loads the tile's benefits, then the
 * categories of those benefits, then the features of those categories, each query filtered by the
 * previous result, so the steps must run in that order. The flat rows are then stitched in memory
 * into benefits holding categories, each holding headline groups of features found by following
 * parent links. The finished tree is wrapped in BenefitsContent and returned as a popup tile of
 * type Benefit.
 */
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Pages.Tiles.Benefits;
using TalroVia.Core.Shared.Database.Models.Benefit;
using TalroVia.Core.Shared.Sync.Models;
using Prinonor.EntityModel.Synchronization.Services.User;
using System.Collections.ObjectModel;
using Prinonor.Common.Sqlite.Extensions;

namespace TalroVia.Core.Pages.Tiles.Benefits;

public class BenefitTileService : IBenefitTileService
{
    private readonly IUserService _userService;
    private readonly IBenefitCategoryService _benefitCategoryService;
    private readonly IBenefitCategoryFeatureService _benefitCategoryFeatureService;
    private readonly IAppStore _appStore;

    public BenefitTileService(IUserService userService, IBenefitCategoryService benefitCategoryService,
        IBenefitCategoryFeatureService benefitCategoryFeatureService, IAppStore appStore)
    {
        _userService = userService;
        _benefitCategoryService = benefitCategoryService;
        _benefitCategoryFeatureService = benefitCategoryFeatureService;
        _appStore = appStore;
    }

    public async Task<PopupTileViewModel<BenefitsContent>> GetBenefitsForTiles(Guid id)
    {
        var benefits = await GetBenefitEntitiesFromDatabase(id);
        var categories = await _benefitCategoryService.GetBenefitCategoriesFromDatabase(benefits);
        var categoryFeatures = await _benefitCategoryFeatureService.GetBenefitCategoryFeaturesFromDatabase(categories);
        // FillBenefit fills in the same Benefit objects and hands back that same list.
        benefits = FillBenefit(benefits, categories, categoryFeatures);
        var benefitsContent = new BenefitsContent
        {
            Benefits = new ObservableCollection<Benefit>(benefits)
        };
        return new PopupTileViewModel<BenefitsContent>(benefitsContent) { PopupTileType = PopupTileType.Benefit };
    }

    private async Task<List<Benefit>> GetBenefitEntitiesFromDatabase(Guid guid)
    {
        var connection = await _userService.GetUserConnection();
        var benefitMapping = connection.SynchronizationConnection.GetMapping<BenefitEntity>();
        var benefitTileId = benefitMapping.ColumnNameFromPropertyName(nameof(BenefitEntity.TileId));
        // A single placeholder bound to the tile id as a string.
        var query = $"SELECT * FROM {benefitMapping.TableName} WHERE {benefitTileId} = ?";

        var result = await connection.Connection.QueryAsync<BenefitEntity>(query, guid.ToString());
        return result.Select(benefit => new Benefit(benefit)).ToList();
    }

    private List<Benefit> FillBenefit(List<Benefit> benefits, List<BenefitCategory> benefitCategories,
        List<BenefitCategoryFeature> benefitCategoryFeatures)
    {
        foreach (var benefit in benefits)
        {
            // A benefit whose id matches no category gets an empty list, not null.
            benefit.Categories = benefitCategories.Where(categ => categ.BenefitId == benefit.Id).ToList();
            foreach (var category in benefit.Categories)
            {
                category.Features = FillBenefitFeatureList(category, benefitCategoryFeatures);
            }
        }

        return benefits;
    }

    private List<BenefitCategoryFeatureList> FillBenefitFeatureList(BenefitCategory category,
        List<BenefitCategoryFeature> benefitCategoryFeatures)
    {
        // Only features of this category take part in the grouping.
        var benefitCategoryFeatureList = benefitCategoryFeatures.Where(feat => feat.BenefitCategoryId == category.Id).ToList();
        var benefitCategoryFeatureListClass = new List<BenefitCategoryFeatureList>();
        // Each feature with a non-empty Headline opens one group; features without a headline
        // appear only when reached through a chain starting at a headline.
        foreach (var headline in benefitCategoryFeatureList.Where(x => string.IsNullOrEmpty(x.Headline) == false))
        {
            var benefitFeatureList = new BenefitCategoryFeatureList
            {
                Headline = headline.Headline,
                Benefits = GetFeatureListFromParentId(headline.Id, benefitCategoryFeatureList)
            };
            // The headline feature goes in at position 0, so each group lists its headline row
            // first, followed by its chain.
            benefitFeatureList.Benefits.Insert(0, headline);
            benefitCategoryFeatureListClass.Add(benefitFeatureList);
        }

        return benefitCategoryFeatureListClass;
    }

    /// <summary>
    /// Follows a single chain of parent links: from the given id it takes the first feature whose
    /// ParentId matches, adds it and moves on to its id, stopping when no child exists or the child
    /// is itself a headline. With headline H, A (parent H), B (parent A) and headline H2 (parent
    /// B), the result is [A, B]. When several features share a parent, only the first in list order
    /// is followed.
    /// </summary>
    private List<BenefitCategoryFeature> GetFeatureListFromParentId(Guid? parentId,
        List<BenefitCategoryFeature> benefitCategoryFeatureList)
    {
        var listOfFeatures = new List<BenefitCategoryFeature>();
        var lastFeatureReached = false;

        while (lastFeatureReached == false)
        {
            var findFeature =
                benefitCategoryFeatureList.Where(x => x.ParentId == parentId).FirstOrDefault();
            if ((findFeature is not null) && string.IsNullOrEmpty(findFeature.Headline))
            {
                listOfFeatures.Add(findFeature);
                parentId = findFeature.Id;
            }
            else
            {
                lastFeatureReached = true;
            }
        }

        return listOfFeatures;
    }
}
