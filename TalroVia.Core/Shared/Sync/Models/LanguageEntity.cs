/*
 * A synced record with an ISO code and a name. Both start empty, and deserialization rejects an
 * explicit JSON null for either.
 */
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class LanguageEntity : SyncEntity
{
    [JsonProperty("iso_code", Required = Required.DisallowNull)]
    public string LanguageCode { get; set; } = string.Empty;

    [JsonProperty("name", Required = Required.DisallowNull)]
    public string Name { get; set; } = string.Empty;
}
