namespace Prinonor.EntityModel.Synchronization.Implementations
{
    /// <summary>
    /// When trying to transition the status of an entity, a transition, can take several values
    /// </summary>
    public enum SyncStatusTransition
    {
        /// <summary>
        /// The transition resulted in the same status
        /// </summary>
        NoChange,
        
        /// <summary>
        /// The transition was changed, the entity should be persisted
        /// </summary>
        Changed,
        
        /// <summary>
        /// The transition was invalid as per the synchronization graph supplied at configuration
        /// </summary>
        Invalid
    }
}
