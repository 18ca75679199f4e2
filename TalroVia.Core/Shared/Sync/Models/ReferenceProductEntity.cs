/*
 * A synced record with a name and URL, tied to the Guid read from JSON key reference_id.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class ReferenceProductEntity : SyncEntity
{
    [JsonProperty("reference_id")]
    public Guid ReferenceId { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("url")]
    public string Url { get; set; }
}
