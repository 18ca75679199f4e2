/*
 * Synchronized log entry tied to an optional user. It records when and where a message was raised:
 * app version, device info, caller, source line and path, and a severity kept as free text.
 */
using System;
using Newtonsoft.Json;

namespace Prinonor.EntityModel.Synchronization.Models.Database.User
{
    [EntitySchemaVersion(schemaVersion: 1)]
    public class UserLog : SyncEntity
    {
        /// <summary>
        /// Nullable, so entries can be recorded without a user.
        /// </summary>
        [JsonProperty("userId")]
        public Guid? UserId { get; set; }

        [JsonProperty("timestamp")]
        public DateTimeOffset Timestamp { get; set; }

        [JsonProperty("appVersion")]
        public string AppVersion { get; set; }

        [JsonProperty("deviceInfo")]
        public string DeviceInfo { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("caller")]
        public string Caller { get; set; }

        [JsonProperty("lineNumber")]
        public int LineNumber { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }

        [JsonProperty("severity")]
        public string Severity { get; set; }
    }
}
