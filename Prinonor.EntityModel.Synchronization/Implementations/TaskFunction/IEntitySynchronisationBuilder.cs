/*
 * Turns a run-wide SynchronizationParameter and a context into the parameter for one entity
 * synchronization.
 */
namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction {
  public interface IEntitySynchronisationBuilder {
    EntitySynchronizationParameter Build(SynchronizationParameter syncParameter, ISynchronizationContext context);
  }
}
