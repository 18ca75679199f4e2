/*
 * Assembles the incremental synchronization steps for one entity type: a deletion, an update, an
 * insertion and a download worker. Each is created through a virtual factory method, so a subclass
 * can replace any single step. Build hands the same inserter and deleter instances to all four
 * factories. It returns the workers in that order, so the outgoing deletions, updates and inserts
 * come before the incoming download in the list.
 */
using System.Collections.Generic;
using Prinonor.Common.Streaming;
using Prinonor.EntityModel.Synchronization.Extensions;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction.Incremental
{
    public class IncrementalEntitySynchronisationStepBuilder : IEntitySynchronizationStepBuilder
    {

        /// <summary>
        /// Deletion hands only the deleter on; the worker pushes entities that the remote side
        /// confirmed as deleted into it.
        /// </summary>
        public virtual EntityWorker DeletionWorker<T, Key, Version>(
                ISynchronizationContext context,
                IStreamedOperation<T> inserter,
                IStreamedOperation<T> deleter)
            where T : class,
                ISynchronizable<Key, Version>
            where Key : System.IComparable,
                System.IComparable<Key>,
                System.IEquatable<Key>
            where Version : System.IComparable,
                System.IComparable<Version>,
                System.IEquatable<Version>
        {
            return new EntityDeletionWorker<T, Key, Version>(context, deleter);
        }

        public virtual EntityWorker UpdateWorker<T, Key, Version>(
                ISynchronizationContext context,
                IStreamedOperation<T> inserter,
                IStreamedOperation<T> deleter)
            where T : class,
                ISynchronizable<Key, Version>
            where Key : System.IComparable,
                System.IComparable<Key>,
                System.IEquatable<Key>
            where Version : System.IComparable,
                System.IComparable<Version>,
                System.IEquatable<Version>
        {
            return new EntityUpdateWorker<T, Key, Version>(context, inserter, deleter);
        }

        public virtual EntityWorker InsertWorker<T, Key, Version>(
                ISynchronizationContext context,
                IStreamedOperation<T> inserter,
                IStreamedOperation<T> deleter)
            where T : class,
                ISynchronizable<Key, Version>
            where Key : System.IComparable,
                System.IComparable<Key>,
                System.IEquatable<Key>
            where Version : System.IComparable,
                System.IComparable<Version>,
                System.IEquatable<Version>
        {
            return new EntityInsertWorker<T, Key, Version>(context, inserter, deleter);
        }


        public virtual EntityWorker DownloadWorker<T, Key, Version>(
                ISynchronizationContext context,
                IStreamedOperation<T> inserter,
                IStreamedOperation<T> deleter)
            where T : class,
                ISynchronizable<Key, Version>
            where Key : System.IComparable,
                System.IComparable<Key>,
                System.IEquatable<Key>
            where Version : System.IComparable,
                System.IComparable<Version>,
                System.IEquatable<Version>
        {
            // Selects the first status with Unmodified semantics for this entity type.
            SynchronizableStatus unmodifiedStatus = context.StatusConstraintsCollection
                .ConstraintsForSynchronizable<T>()
                .EnforceFirstStatusWithSemantics(SynchronizationSemantics.Unmodified);

            // The retriever gets a one-element set holding the Unmodified status identifier. The
            // download handler ignores every fetched entity whose Id appears in the set this
            // retriever returns.
            var nonUpdatableRetriever = new RepositoryIdRetriever(context.EntityManager, new HashSet<string>() {unmodifiedStatus.Identifier});
            return new EntityDownloadWorker<T, Key, Version>(context, nonUpdatableRetriever, inserter, deleter);
        }


        /// <summary>
        /// The deleter has type IStreamedEntityDeleter&lt;T, Key&gt; but is passed where
        /// IStreamedOperation&lt;T&gt; is expected, so it is that operation as well. All four
        /// workers share it and the inserter.
        /// </summary>
        public IEnumerable<EntityWorker> Build<T, Key, Version>(
                ISynchronizationContext context,
                IStreamedOperation<T> inserter,
                IStreamedEntityDeleter<T, Key> deleter)
            where T : class,
                ISynchronizable<Key, Version>
            where Key : System.IComparable,
                System.IComparable<Key>,
                System.IEquatable<Key>
            where Version : System.IComparable,
                System.IComparable<Version>,
                System.IEquatable<Version>
        {
            // Callers that run the list as given get deletion first, then update and insertion,
            // and the download last.
            List<EntityWorker> workers = new List<EntityWorker>()
            {
                this.DeletionWorker<T, Key, Version>(context, inserter, deleter),
                this.UpdateWorker<T, Key, Version>(context, inserter, deleter),
                this.InsertWorker<T, Key, Version>(context, inserter, deleter),
                this.DownloadWorker<T, Key, Version>(context, inserter, deleter),
            };

            return workers;
        }
    }
}
