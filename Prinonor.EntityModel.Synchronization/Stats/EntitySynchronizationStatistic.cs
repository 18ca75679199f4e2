/*
 * Counts inserted, updated, deleted and downloaded entities for one synchronized type.
 * Interlocked.Add lets parallel steps add to the counters without a lock.
 */
using System.Threading;

namespace Prinonor.EntityModel.Synchronization.Stats
{
    public class EntitySynchronizationStatistic : IEntitySynchronizationStatistic
    {
        private int _inserted;
        private int _updated;
        private int _deleted;
        private int _downloaded;

        public int Inserted => _inserted;
        public int Updated => _updated;
        public int Deleted => _deleted;
        public int Downloaded => _downloaded;

        public void AddInserted(int amount) => Interlocked.Add(ref _inserted, amount);

        public void AddUpdated(int amount) => Interlocked.Add(ref _updated, amount);

        public void AddDeleted(int amount) => Interlocked.Add(ref _deleted, amount);

        public void AddDownloaded(int amount) => Interlocked.Add(ref _downloaded, amount);

        /// <summary>
        /// True once any counter is above zero. Amounts may be negative, so adding 3 and then -3
        /// inserted reports no change.
        /// </summary>
        public bool DidChange()
        {
            return Downloaded > 0 || Updated > 0 || Inserted > 0 || Deleted > 0;
        }
    }
}
