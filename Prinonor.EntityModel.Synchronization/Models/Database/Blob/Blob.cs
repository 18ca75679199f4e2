/*
 * Synchronized blob metadata record holding MIME type, checksum and size under camel-case JSON
 * names. Its identity and sync fields come from SyncEntity.
 */
using System;
using Prinonor.BlobStorage.Models;
using Newtonsoft.Json;

namespace Prinonor.EntityModel.Synchronization.Models.Database.Blob
{
    [EntitySchemaVersion(1)]
    public class Blob : SyncEntity, IBlob<Guid>
    {
        [JsonProperty("mimetype")]
        public string Mimetype { get; set; }

        [JsonProperty("checkSum")]
        public string Checksum { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }
    }
}
