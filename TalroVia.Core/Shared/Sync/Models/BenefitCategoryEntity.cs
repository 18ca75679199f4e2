/*
 * A synced record that pairs a benefit Guid, read from benefit_id, with a category name.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class BenefitCategoryEntity : SyncEntity
{
    [JsonProperty("benefit_id")]
    public Guid BenefitId { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}
