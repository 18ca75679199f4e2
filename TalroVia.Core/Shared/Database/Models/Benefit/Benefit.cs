/*
 * Holds benefit data as a tree: a Benefit owns categories, each category owns headline-grouped
 * feature lists, and each list holds features. The constructors copy only scalar fields from sync
 * entities and fill no child lists, so Categories, Features and Benefits start empty unless set
 * after construction.
 */
using TalroVia.Core.Shared.Sync.Models;

namespace TalroVia.Core.Shared.Database.Models.Benefit;

public record Benefit()
{
    /// <summary>
    /// Copies Id, TileId and Name only, so Value stays null and Categories empty. Unlike the
    /// category and feature constructors, this one does not check for null, so a null entity throws
    /// NullReferenceException.
    /// </summary>
    public Benefit(BenefitEntity benefit) : this()
    {
        Id = benefit.Id;
        TileId = benefit.TileId;
        Name = benefit.Name;
    }

    public Guid Id { get; set; }

    public Guid TileId { get; set; }

    public string Name { get; set; }

    public string Value { get; set; }

    public List<BenefitCategory> Categories { get; set; } = [];
}

public class BenefitCategory
{
    public Guid Id { get; set; }

    public Guid BenefitId { get; set; }

    public string Name { get; set; } = string.Empty;

    public List<BenefitCategoryFeatureList> Features { get; set; } = [];
    public BenefitCategory() { }
    /// <summary>
    /// A null entity yields a category with Guid.Empty Ids and an empty Name. A null Name on a
    /// non-null entity also becomes an empty string.
    /// </summary>
    public BenefitCategory(BenefitCategoryEntity benefitCateg)
    {
        if (benefitCateg != null)
        {
            Id = benefitCateg.Id;
            BenefitId = benefitCateg.BenefitId;
            Name = benefitCateg.Name ?? "";
        }
    }
}

public class BenefitCategoryFeature
{
    public BenefitCategoryFeature() { }

    public BenefitCategoryFeature(BenefitCategoryFeatureEntity benefitFeat)
    {
        if (benefitFeat != null)
        {
            Id = benefitFeat.Id;
            BenefitCategoryId = benefitFeat.BenefitCategoryId;
            Headline = benefitFeat.Headline;
            Content = benefitFeat.Content;
            ParentId = benefitFeat.ParentId;
        }
    }

    public Guid Id { get; set; }

    public Guid BenefitCategoryId { get; set; }

    public string Headline { get; set; }

    public string Content { get; set; }

    public Guid? ParentId { get; set; }
}

/// <summary>
/// Groups features under one Headline; no constructor here fills Benefits from entities.
/// </summary>
public class BenefitCategoryFeatureList
{
    public string Headline { get; set; }
    public List<BenefitCategoryFeature> Benefits { get; set; } = [];
}
