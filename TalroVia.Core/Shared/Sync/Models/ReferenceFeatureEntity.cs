/*
 * A synced record with a label and string value, tied to the Guid read from JSON key reference_id.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class ReferenceFeatureEntity : SyncEntity
{
    [JsonProperty("reference_id")]
    public Guid ReferenceId { get; set; }
    
    [JsonProperty("label")]
    public string Label { get; set; }

    [JsonProperty("value")]
    public string Value { get; set; }
}
