using System;

namespace Prinonor.EntityModel.Synchronization.Models.Database
{
    /// <summary>
    /// An entity synchronized by the API: identified by a Guid, versioned by a long, deleted when DeletedAt is set.
    /// </summary>
    public interface ISyncEntity : ISynchronizable<Guid, long>
    {
        /// <summary>
        /// Redeclared with new to fix the generic key and version types as Guid and long.
        /// </summary>
        new Guid Id { get; set; }
        new long Version { get; set; }
        DateTime CreatedAt { get; set; }
        DateTime UpdatedAt { get; set; }
        DateTime? DeletedAt { get; set; }
    }
}
