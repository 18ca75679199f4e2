/*
 * Counts Insertion, Update and Deletion as modified semantics; Unmodified and Retrieval are not.
 */
namespace Prinonor.EntityModel.Synchronization.Extensions
{
    public static class SynchronizationSemanticsExtensions
    {
        public static bool IsModified(this SynchronizationSemantics semantic)
        {
            return semantic != SynchronizationSemantics.Unmodified && semantic != SynchronizationSemantics.Retrieval;
        }
    }
}
