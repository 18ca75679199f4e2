using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;

namespace Prinonor.Common.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Setzt nach dem await in einem beliebigen Kontext fort (ConfigureAwait(false)).
        /// </summary>
        public static ConfiguredTaskAwaitable AnyContext(this Task task)
        {
            // Continuations do not post back to a captured synchronization context, so a caller
            // blocking on the task in that context does not deadlock with this await.
            return task.ConfigureAwait(false);
        }

        public static ConfiguredTaskAwaitable<T> AnyContext<T>(this Task<T> task)
        {
            return task.ConfigureAwait(false);
        }

        /// <summary>
        /// Lässt die Aufgabe ohne await weiterlaufen; ein Fehler wird geloggt statt verschluckt.
        /// </summary>
        public static void FireAndForget(this Task task)
        {
            // Only faults are logged; a cancelled task ends silently. t.Exception is the
            // AggregateException that holds the failure.
            task.ContinueWith(t => Logger.Error($"Fire and forget task failed! {t.Exception}"),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
