/*
 * A synced record that pairs a name with a string value, both read from JSON.
 */
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class PopupEntity : SyncEntity
{
    [JsonProperty("name")]
    public string Name { get; set; }
    
    [JsonProperty("value")]
    public string Value { get; set; }
}
