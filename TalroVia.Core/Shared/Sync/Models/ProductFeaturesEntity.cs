/*
 * A synced record with a name and string value, tied to a product Guid read from JSON key
 * product_id.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class ProductFeaturesEntity : SyncEntity
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("value")]
    public string Value { get; set; }
    
    [JsonProperty("product_id")]
    public Guid ProductId { get; set; }
}
