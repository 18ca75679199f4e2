/*
 * A synced record that pairs the Guid read from reference_id with a blob Guid.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class ReferenceImageEntity : SyncEntity
{
    [JsonProperty("reference_id")]
    public Guid ReferenceId { get; set; }
    
    [JsonProperty("blob_id")]
    public Guid BlobId { get; set; }
}
