using TalroVia.Core.Shared.Sync.Models;

namespace TalroVia.Core.Shared.Database.Models.Reference;

public class ReferenceFeature
{
    public ReferenceFeature()
    {
    }

    public ReferenceFeature(ReferenceFeatureEntity x)
    {
        if (x != null)
        {
            Label = x.Label;
            Value = x.Value;
        }
    }

    public string? Label { get; set; }

    public string? Value { get; set; }
}
