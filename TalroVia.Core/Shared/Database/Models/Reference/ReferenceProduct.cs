using System.ComponentModel.DataAnnotations.Schema;
using TalroVia.Core.Shared.Sync.Models;

namespace TalroVia.Core.Shared.Database.Models.Reference;

public class ReferenceProduct
{
    public ReferenceProduct()
    {
    }

    public ReferenceProduct(ReferenceProductEntity x)
    {
        if (x != null)
        {
            Name = x.Name;
            Url = x.Url;
        }
    }

    public string? Name { get; set; }

    public string? Url { get; set; }
}
