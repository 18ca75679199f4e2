/*
 * Wraps a sequence lazily so that the token is checked before each element is yielded, which stops
 * a long enumeration early.
 */
using System.Collections.Generic;
using System.Threading;

namespace Prinonor.Common.Types
{
    public static class CancelableLinq
    {
        public static IEnumerable<T> WithCancellation<T>(this IEnumerable<T> enumerable, CancellationToken token)
        {
            foreach (var element in enumerable)
            {
                // Throws OperationCanceledException; elements already yielded stay consumed.
                token.ThrowIfCancellationRequested();
                yield return element;
            }
        }
    }
}
