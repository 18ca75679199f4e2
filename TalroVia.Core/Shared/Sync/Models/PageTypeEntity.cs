/*
 * A synced record with only a name, read from JSON key name.
 */
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class PageTypeEntity : SyncEntity
{
    [JsonProperty("name")]
    public string Name { get; set; }
}
