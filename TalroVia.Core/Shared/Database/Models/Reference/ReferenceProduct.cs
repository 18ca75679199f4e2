/*
 * Product name and URL pair copied from a sync entity. Both properties stay null when the entity
 * is null or when the parameterless constructor is used.
 */
using System.ComponentModel.DataAnnotations.Schema;
using TalroVia.Core.Shared.Sync.Models;

namespace TalroVia.Core.Shared.Database.Models.Reference;

public class ReferenceProduct
{
    public ReferenceProduct()
    {
    }

    public ReferenceProduct(ReferenceProductEntity entity)
    {
        if (entity != null)
        {
            Name = entity.Name;
            Url = entity.Url;
        }
    }

    public string? Name { get; set; }

    public string? Url { get; set; }
}
