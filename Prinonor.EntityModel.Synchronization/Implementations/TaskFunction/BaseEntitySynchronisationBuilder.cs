/*
 * Assembles the synchronization setup for entity type T. It creates one inserter and one deleter,
 * hands both to each configured step builder, and packages the resulting workers together with the
 * statistics entry for T. The inserter and deleter come from virtual factory methods, so
 * subclasses can supply other implementations without changing the step list. All steps built in
 * one Build call share the same inserter and deleter instances.
 */
using Prinonor.Common;
using Prinonor.Common.Streaming;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
    public class BaseEntitySynchronisationBuilder<T, Key, Version> : IEntitySynchronisationBuilder
        where T : class, ISynchronizable<Key, Version>
        where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
        where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version>
    {
        private readonly List<IEntitySynchronizationStepBuilder> _stepBuilders;

        /// <summary>
        /// Copies the array into a new list. The other constructor keeps the given list by
        /// reference, so later changes to that list affect later Build calls.
        /// </summary>
        public BaseEntitySynchronisationBuilder(params IEntitySynchronizationStepBuilder[] stepBuilders) : this(
            new List<IEntitySynchronizationStepBuilder>(stepBuilders))
        { 
        }

        public BaseEntitySynchronisationBuilder(List<IEntitySynchronizationStepBuilder> stepBuilders)
        {
            _stepBuilders = SimpleContracts.NotNull(stepBuilders);
        }

        public virtual IStreamedOperation<T> CreateInserter(ISynchronizationContext context, SynchronizationParameter syncParameter)
        {
            return new StreamedNonBatchRepositoryInserter<T>(context.EntityManager, syncParameter);
        }

        public virtual IStreamedEntityDeleter<T, Key> CreateDeleter(ISynchronizationContext context, SynchronizationParameter syncParameter)
        {
            // The default deleter does not use the synchronization parameter.
            return new StreamedNonBatchRepositoryDeleter<T, Key>(context.EntityManager);
        }

        private List<EntityWorker> CreateEntitySteps(ISynchronizationContext context, IStreamedOperation<T> inserter, IStreamedEntityDeleter<T, Key> deleter)
        {
            // Each step builder may return several workers; they are flattened into one list in
            // builder order.
            return _stepBuilders.SelectMany(b => b.Build<T, Key, Version>(context, inserter, deleter)).ToList();
        }

        public EntitySynchronizationParameter Build(SynchronizationParameter syncParameter, ISynchronizationContext context)
        {
            var inserter = CreateInserter(context, syncParameter);
            var deleter = CreateDeleter(context, syncParameter);

            return new EntitySynchronizationParameter(
                syncParameter,
                CreateEntitySteps(context, inserter, deleter),
                syncParameter.Statistics.DifferencesForType<T>());
        }
    }
}
