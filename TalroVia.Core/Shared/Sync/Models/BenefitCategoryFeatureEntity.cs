/*
 * A synced record that holds a headline and content under a benefit category Guid. ParentId is
 * nullable, so JSON may leave parent_feature_id null or omit it.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class BenefitCategoryFeatureEntity : SyncEntity
{
    [JsonProperty("benefit_category_id")]
    public Guid BenefitCategoryId { get; set; }

    [JsonProperty("headline")]
    public string Headline { get; set; }

    [JsonProperty("content")]
    public string Content { get; set; }

    [JsonProperty("parent_feature_id")]
    public Guid? ParentId { get; set; }
}
