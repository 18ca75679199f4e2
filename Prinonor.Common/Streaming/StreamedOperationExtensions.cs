/*
 * Pushes a sequence into a streamed operation one item at a time: each Push is awaited before the
 * next item is enumerated, so items arrive in order and the first failing push stops the rest.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prinonor.Common.Streaming
{
    public static class StreamedOperationExtensions
    {
        /// <summary>
        /// Pushes the items one after the other.
        /// </summary>
        public static async Task PushAll<T>(this IStreamedOperation<T> operation, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                await operation.Push(item).ConfigureAwait(false);
            }
        }
    }
}
