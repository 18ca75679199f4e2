/*
 * Holds the state of one whole synchronization run: the requested direction, the entity builders
 * to process, a statistics collector, and the errors gathered along the way. Workers and the
 * inserter record failures through AddException instead of throwing them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Prinonor.EntityModel.Synchronization.Stats;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
   public class SynchronizationParameter
   {
      public IStatisticsCollector Statistics { get; set; } = new StatisticsCollector();
      /// <summary>
      /// A concurrent bag, because errors may be added from entity syncs running at the same time.
      /// </summary>
      public ConcurrentBag<Exception> Exceptions = new ConcurrentBag<Exception>();

      public SynchronizationParameter(SynchronizationDirection synchronizationDirection, IReadOnlyCollection<IEntitySynchronisationBuilder> entitiesToSync)
      {
         SynchronizationDirection = synchronizationDirection;
         // A null builder collection is rejected at construction. An empty collection is accepted.
         EntitiesToSync = entitiesToSync ?? throw new ArgumentNullException(nameof(entitiesToSync));
      }

      public void AddException(Exception ex)
      {
         Exceptions.Add(ex);
      }

      public SynchronizationDirection SynchronizationDirection { get; }
      public IReadOnlyCollection<IEntitySynchronisationBuilder> EntitiesToSync { get; }
   }
}
