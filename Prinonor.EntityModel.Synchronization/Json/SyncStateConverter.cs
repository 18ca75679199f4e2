/*
 * Reads synchronizable entities from JSON and derives their SyncStatus from a deleted-at property
 * instead of from the payload. It loads the JSON object, creates the target through the resolved
 * contract's default creator and fills it with the serializer. It then overwrites SyncStatus with
 * the deleted identifier when that property holds a non-null value, and with the ok identifier
 * otherwise. Writing is turned off, so Json.NET serializes these objects with its normal handling.
 */
using Prinonor.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;

namespace Prinonor.EntityModel.Synchronization.Json
{
    public class SyncStateConverter : JsonConverter
    {
        public string DeletedAtPropertyName { get; }
        public string OkStatusIdentifier { get; }
        public string DeletedStatusIdentifier { get; }

        public SyncStateConverter(string okStatusIdentifier, string deletedStatusIdentifier, string deletedAtPropertyName)
        {
            OkStatusIdentifier = SimpleContracts.NotNull(okStatusIdentifier);
            DeletedStatusIdentifier = SimpleContracts.NotNull(deletedStatusIdentifier);
            DeletedAtPropertyName = SimpleContracts.NotNull(deletedAtPropertyName);
        }

        public override bool CanRead => true;
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType is ISynchronizable;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader);
            var contract = serializer.ContractResolver.ResolveContract(objectType);
            SimpleContracts.RequiresNotNull(contract, nameof(contract));

            // Assumes the contract has a default creator, as a type with a usable parameterless
            // constructor does; otherwise this call fails.
            object target = contract.DefaultCreator();
            serializer.Populate(jObject.CreateReader(), target);
           
            // Runs after Populate so the derived status replaces any sync status the JSON itself
            // carried.
            CheckForSyncState(jObject, target);
            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        private void CheckForSyncState(JObject jObject, object target)
        {
            if (target is ISynchronizable syncEntity)
            {
                JToken deletedAtToken;
                // A missing property, an explicit null, or a non-value token such as an object or
                // an array all lead to the ok status.
                if(jObject.TryGetValue(DeletedAtPropertyName, out deletedAtToken) && deletedAtToken is JValue deletedAtValue && deletedAtValue?.Value != null)
                {
                    ApplyStatus(syncEntity, DeletedStatusIdentifier);
                }
                else
                {
                    ApplyStatus(syncEntity, OkStatusIdentifier);
                }
            }
        }

        private static void ApplyStatus(ISynchronizable target, string identifier)
        {
            target.SyncStatus = identifier;
        }
    }
}
