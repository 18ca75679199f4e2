/*
 * Builds the top-level synchronization function. A TaskListVisitor takes each
 * SynchronizationParameter and turns every builder in its EntitiesToSync into an
 * EntitySynchronizationParameter by calling Build with the parameter and the context. Each of
 * these per-entity parameters is then passed to an EntitySynchronizationExecutor. The Concurrency
 * value is handed to the visitor along with these two pieces.
 */
using System;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction
{
   public class SyncBuilder<Key, Version> : ISynchronizationBuilder
      where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
      where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version>
   {
      /// <summary>
      /// Defaults to 3. It is read when Build is called, so a later change does not affect
      /// functions that are already built.
      /// </summary>
      public int Concurrency { get; set; } = 3;

      public TaskFunction<SynchronizationParameter, SynchronizationParameter> Build(ISynchronizationContext context)
      {
         return new TaskListVisitor<SynchronizationParameter, EntitySynchronizationParameter>(CreateEntityParameters(context), CreateEntitySyncChain(), Concurrency);
      }

      private static Func<SynchronizationParameter, ITaskListVisitorElements<EntitySynchronizationParameter>> CreateEntityParameters(ISynchronizationContext context)
      {
         // The conversion is handed to the elements object as a function instead of being applied
         // here.
         return 
            param => new TaskListVisitorLazyElements<IEntitySynchronisationBuilder, EntitySynchronizationParameter>(param.EntitiesToSync, ConvertEntityParameter(param, context));
      }

      private static Func<IEntitySynchronisationBuilder, EntitySynchronizationParameter> ConvertEntityParameter(SynchronizationParameter syncParameter, ISynchronizationContext context)
      {
         // The closure captures the run's parameter and the context, so every entity builder is
         // given the same two objects.
         return item => 
            item.Build(syncParameter, context);
      }

      private static TaskFunction<EntitySynchronizationParameter, EntitySynchronizationParameter> CreateEntitySyncChain()
      {
         // Only one executor is created per Build. It keeps no fields, so it holds no state
         // between entities.
         return
            new EntitySynchronizationExecutor();
      }
   }
}
