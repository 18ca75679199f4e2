using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class TileTypeEntity : SyncEntity
{
    /// <summary>
    /// Starts empty, so a missing name key never leaves it null.
    /// </summary>
    [JsonProperty("name", Required = Required.DisallowNull)]
    public string Name { get; set; } = string.Empty;
}
