/*
 * Exposes the framework's already completed Task through a static property.
 */
using System.Threading.Tasks;

namespace Prinonor.Common.Threading
{
    public static class TaskCompat
    {
        public static Task CompletedTask => Task.CompletedTask;
    }
}
