using System;

namespace Prinonor.EntityModel.Synchronization.Models.Database
{
    /// <summary>
    /// entity schema version should be set to an entity, to detect changes in entity scheme
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class EntitySchemaVersionAttribute : Attribute
    {
        /// <summary>
        /// Not inherited, so every subclass must carry its own attribute to have a version.
        /// </summary>
        public uint Version { get; }
        public EntitySchemaVersionAttribute(uint schemaVersion)
        {
            Version = schemaVersion;
        }
    }
}
