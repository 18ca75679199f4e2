/*
 * Flags for sync direction: Both is Incoming | Outgoing, value 3, so bit tests work.
 */
using System;

namespace Prinonor.EntityModel.Synchronization
{
    [Flags]
    public enum SynchronizationDirection
    {
        Incoming = 1,
        Outgoing = 2,
        Both = Incoming | Outgoing
    }
}
