/*
 * Supplies the status constraints for a synchronizable type, chosen by generic argument or by
 * runtime Type.
 */
namespace Prinonor.EntityModel.Synchronization
{
    public interface ISynchronizableStatusConstraintsCollection
    {
        ISynchronizableStatusConstraints ConstraintsForSynchronizable<T>() where T : ISynchronizable;

        ISynchronizableStatusConstraints ConstraintsForSynchronizable(System.Type synchronizableType);
    }
}
