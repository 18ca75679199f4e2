/*
 * Reference model built from a sync entity. Its constructor copies only Id and Name, so the
 * feature, image and product lists start empty.
 */
using TalroVia.Core.Shared.Sync.Models;

namespace TalroVia.Core.Shared.Database.Models.Reference;

public class Reference
{
    public List<ReferenceFeature> Features { get; set; } = [];

    public List<ReferenceImage> Images { get; set; } = [];

    public List<ReferenceProduct> Products { get; set; } = [];

    public Reference()
    {
    }

    /// <summary>
    /// A null entity gives Guid.Empty and a null Name rather than throwing.
    /// </summary>
    public Reference(ReferenceEntity referenceEntity)
    {
        if (referenceEntity != null)
        {
            Id = referenceEntity.Id;
            Name = referenceEntity.Name;
        }
    }

    public Guid Id { get; set; }

    public string? Name { get; set; }
}
