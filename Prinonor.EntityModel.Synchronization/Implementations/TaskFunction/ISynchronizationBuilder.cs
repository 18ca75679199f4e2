using Prinonor.ContentModel.Threading;

namespace Prinonor.EntityModel.Synchronization.Implementations.TaskFunction {
  /// <summary>
  /// This interface is aimed at defining an object responsible for building a <see cref="TaskFunction{TAcc,TResult}"/> for synchronization process
  /// </summary>
  public interface ISynchronizationBuilder
  {
      /// <summary>
      /// Input and output are both SynchronizationParameter, so built functions can be chained.
      /// </summary>
      TaskFunction<SynchronizationParameter, SynchronizationParameter> Build(ISynchronizationContext context);
  }
}
