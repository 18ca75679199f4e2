/*
 * Keeps one statistic per entity type in a concurrent dictionary, creating an empty one on first
 * request, and answers whether the given types changed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Prinonor.EntityModel.Synchronization.Stats
{
    public class StatisticsCollector : IStatisticsCollector
    {
        private ConcurrentDictionary<Type, IEntitySynchronizationStatistic> Differences { get; } = new ConcurrentDictionary<Type, IEntitySynchronizationStatistic>();

        /// <summary>
        /// GetOrAdd stores only one statistic per type even when threads race, so every caller
        /// shares the same counters.
        /// </summary>
        public IEntitySynchronizationStatistic DifferencesForType(Type type) => Differences.GetOrAdd(type, _ => new EntitySynchronizationStatistic());

        public IEntitySynchronizationStatistic DifferencesForType<T>() => DifferencesForType(typeof(T));

        /// <summary>
        /// Querying a type that was never counted adds an empty entry, which Generate then lists
        /// with zero counts. Passing no types returns false.
        /// </summary>
        public bool AnyChanged(params Type[] types) => types.Any(DidChange);

        public bool DidChange(Type type) => DifferencesForType(type).DidChange();

        public bool DidChange<T>() => DidChange(typeof(T));

        public IReadOnlyDictionary<Type, IEntitySynchronizationStatistic> Generate() => Differences;
    }
}
