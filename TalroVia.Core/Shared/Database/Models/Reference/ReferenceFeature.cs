/*
 * Label/value pair copied from a sync entity. A null entity leaves both properties null, just as
 * the parameterless constructor does.
 */
using TalroVia.Core.Shared.Sync.Models;

namespace TalroVia.Core.Shared.Database.Models.Reference;

public class ReferenceFeature
{
    public ReferenceFeature()
    {
    }

    public ReferenceFeature(ReferenceFeatureEntity entity)
    {
        if (entity != null)
        {
            Label = entity.Label;
            Value = entity.Value;
        }
    }

    public string? Label { get; set; }

    public string? Value { get; set; }
}
