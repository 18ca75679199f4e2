/*
 * Makes Json.NET handle every type assignable to ISynchronizable through one shared
 * SyncStateConverter. That converter is built with the ok and delete statuses and the "deleted_at"
 * property name. All other types fall back to the default converter resolution.
 */
using Newtonsoft.Json.Serialization;
using System;
using Prinonor.EntityModel.Synchronization.Json;
using Newtonsoft.Json;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    public class SerializationContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// The constant used here is declared below, which is allowed because constants are not run
        /// as ordered field initializers.
        /// </summary>
        private readonly JsonConverter _deletedAtToSyncStateConverter = new SyncStateConverter(SynchronizationConstants.StatusOk, SynchronizationConstants.StatusDelete, DeletedAtPropertyName);

        private const string DeletedAtPropertyName = "deleted_at";

        protected override JsonConverter? ResolveContractConverter(Type objectType)
        {
            if (typeof(ISynchronizable).IsAssignableFrom(objectType))
            {
                return _deletedAtToSyncStateConverter;
            }

            return base.ResolveContractConverter(objectType);
        }
    }
}
