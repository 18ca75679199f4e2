/*
 * Counts inserted, updated, deleted and downloaded items through read-only totals and matching Add
 * methods; DidChange reports whether anything changed.
 */
namespace Prinonor.EntityModel.Synchronization.Stats
{
    public interface IEntitySynchronizationStatistic
    {
        int Inserted { get; }
        int Updated { get; }
        int Deleted { get; }
        int Downloaded { get; }

        void AddInserted(int amount);
        void AddUpdated(int amount);
        void AddDeleted(int amount);
        void AddDownloaded(int amount);

        bool DidChange();
    }
}
