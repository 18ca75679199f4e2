using System;
using Prinonor.Common.ObjectModel;
using Prinonor.ContentModel;
using Newtonsoft.Json;

namespace Prinonor.EntityModel.Synchronization.Models.Database
{
    /// <summary>
    /// A base for all entities being synchronized by the API.
    /// 
    /// Take note that all of the properties on the parent object have a required in the converter.
    /// So if you are creating a parent object be sure to set the required to allow always,  not set or allow null
    /// </summary>
    public abstract class SyncEntity : ISyncEntity
    {
        // Generic
        [global::SQLite.PrimaryKey]
        [JsonProperty("Id", Required = Required.Always)]
        public Guid Id { get; set; }
        

        /// <summary>
        /// Required.Always makes deserialization throw when the field is missing or null.
        /// </summary>
        [JsonProperty("version", Required = Required.Always)]
        public long Version { get; set; }

        /// <summary>
        /// Local sync bookkeeping only; never written to or read from JSON.
        /// </summary>
        [JsonIgnore]
        public string SyncStatus { get; set; }

        [JsonIgnore]
        public string SyncError { get; set; }

        public override string ToString()
        {
            // Timestamps and SyncError are left out.
            return GetType().FullName + "("
                                      + nameof(Id) + '=' + Id + ", "
                                      + nameof(Version) + '=' + Version + ", "
                                      + nameof(SyncStatus) + '=' + SyncStatus + ")";
        }


        // timestamps
        [JsonProperty("created_at", Required = Required.Always)]
        public DateTime CreatedAt { get; set; }
        [JsonProperty("updated_at", Required = Required.Always)]
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// AllowNull: the key must be present, but its value may be null.
        /// </summary>
        [JsonProperty("deleted_at", Required = Required.AllowNull)]
        public DateTime? DeletedAt { get; set; }
    }
}
