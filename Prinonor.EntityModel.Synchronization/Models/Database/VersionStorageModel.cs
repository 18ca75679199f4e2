/*
 * Stores one version number per type, keyed by the type's full name as GetTypeId returns it.
 */
using System;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Models.Database
{
    public class VersionStorageModel
    {
        [PrimaryKey]
        public string TypeName { get; set; }
        public long Version { get; set; }

        public static string GetTypeId(Type type)
        {
            return type.FullName;
        }
    }
}
