/*
 * Base class for every synced model here. It adds a Guid primary key, a version and timestamps
 * read from JSON, plus two status fields that JSON ignores.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class SyncEntity : ISyncEntity
{
    // default attributes
    [PrimaryKey, JsonProperty("Id", Required = Required.Always)]
    public Guid Id { get; set; }

    [JsonProperty("version", Required = Required.Always)]
    public long Version { get; set; }

    [JsonProperty("created_at", Required = Required.DisallowNull)]
    public DateTime CreatedAt { get; set; }

    [JsonProperty("updated_at", Required = Required.DisallowNull)]
    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// The key must be present in JSON but may be null. The cleanup step deletes any row where this
    /// value is not null.
    /// </summary>
    [JsonProperty("deleted_at", Required = Required.AllowNull)]
    public DateTime? DeletedAt { get; set; }

    // others
    [JsonIgnore]
    public string SyncStatus { get; set; }

    [JsonIgnore]
    public string SyncError { get; set; }

    public override string ToString()
    {
        // Output has the form TalroVia.Core.Shared.Sync.Models.TileEntity(Id=<guid>, Version=3,
        // SyncStatus=<status>).
        return $"{GetType().FullName}({nameof(Id)}={Id}, {nameof(Version)}={Version}, {nameof(SyncStatus)}={SyncStatus})";
    }
}
