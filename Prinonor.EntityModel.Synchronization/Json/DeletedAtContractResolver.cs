/*
 * Json.NET contract resolver that attaches the given sync-state converter to every type assignable
 * to ISynchronizable, and uses default converter resolution for all other types. Because the
 * converter is set on the contract, it applies to those types without being listed among the
 * serializer's converters.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Reflection;

namespace Prinonor.EntityModel.Synchronization.Json
{
    public class DeletedAtContractResolver : DefaultContractResolver
    {
        private readonly SyncStateConverter _deletedAtToSyncStateConverter;

        public DeletedAtContractResolver(SyncStateConverter deletedAtToSyncStateConverter)
        {
            _deletedAtToSyncStateConverter = deletedAtToSyncStateConverter;
        }

        protected override Newtonsoft.Json.JsonConverter ResolveContractConverter(Type objectType)
        {
            var isSyncType = typeof(ISynchronizable).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
            return isSyncType ? _deletedAtToSyncStateConverter : base.ResolveContractConverter(objectType);
        }
    }
}
