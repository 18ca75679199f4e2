/*
 * Hands out per-type synchronization statistics, addressed by Type or by generic argument,
 * produces a read-only map of them, and reports whether given types changed.
 */
using System;
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization.Stats
{
    public interface IStatisticsCollector
    {
        IEntitySynchronizationStatistic DifferencesForType(Type type);

        IEntitySynchronizationStatistic DifferencesForType<T>();

        IReadOnlyDictionary<Type, IEntitySynchronizationStatistic> Generate();

        bool AnyChanged(params Type[] types);

        bool DidChange(Type type);

        bool DidChange<T>();
    }
}
