/*
 * The meaning a sync status carries; statuses are looked up by it.
 */
namespace Prinonor.EntityModel.Synchronization
{
    public enum SynchronizationSemantics {
        Unmodified,
        Retrieval,
        Insertion,
        Update,
        Deletion
    }
}
