/*
 * A synced record that pairs a tile Guid, read from tile_id, with a name.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class ReferenceEntity : SyncEntity
{
    [JsonProperty("tile_id")]
    public Guid TileId { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
}
