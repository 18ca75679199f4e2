using System.Threading.Tasks;

namespace Prinonor.Common.Streaming
{
  /// <summary>
  /// An interface for streaming operating for a single item of the typeparam T
  /// </summary>
  /// <typeparam name="T">The type of the item that should be operated upon</typeparam>
  public interface IStreamedOperation<in T>
  {
    /// <summary>
    /// Queues an item of type T to be transformed and stored
    /// </summary>
    /// <param name="item">An item of type T</param>
    /// <returns>A task that is completed when the the item has actually been comitted for all external changes</returns>
    Task Push(T item);

    /// <summary>
    /// Operations that shouldn't happen immediately, but might be necessary when the operation finishes 
    /// </summary>
    /// <returns>A task that can be awaited upon to the completion of possible asynchronous operations</returns>
    Task Flush();
  }
}
