/*
 * A synced record that pairs a tile Guid with a blob Guid, both read from JSON.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class GalleryEntity : SyncEntity
{
    [JsonProperty("tile_id")]
    public Guid TileId { get; set; }

    [JsonProperty("blob_id")]
    public Guid BlobId { get; set; }
}
