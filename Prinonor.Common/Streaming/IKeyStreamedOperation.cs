using System.Threading.Tasks;

namespace Prinonor.Common.Streaming
{
  /// <summary>
  /// A version of the IStreamedOperation that does an asynchronous operation upon seeing a key for which to operate
  /// </summary>
  /// <typeparam name="TKey">The type of the key associated with the item</typeparam>
  public interface IKeyStreamedOperation<in TKey>
  {
    /// <summary>
    /// The item associated with the itemKey to stream
    /// </summary>
    /// <param name="itemKey">The item over which to operate</param>
    /// <returns>A task that can be awaited upon to the completion of possible asynchronous operations</returns>
    Task PushKey(TKey itemKey);

    /// <summary>
    /// Operations that shouldn't happen immediately, but might be necessary when the operation finishes 
    /// </summary>
    /// <returns>A task that can be awaited upon to the completion of possible asynchronous operations</returns>
    Task Flush();
  }
}
