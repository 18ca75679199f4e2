/*
 * Value key for a pair of synchronization semantics, the current one and the new one, used as the
 * element type of a transition table. Equality compares both members. The hash is derived from the
 * same pair through Tuple, so equal pairs hash alike, as HashSet lookups require.
 */
using System;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    internal struct SyncTransitionTuple
    {
        private readonly SynchronizationSemantics _currentStatus;
        private readonly SynchronizationSemantics _newStatus;

        public SyncTransitionTuple(SynchronizationSemantics currentStatus, SynchronizationSemantics newStatus)
        {
            _currentStatus = currentStatus;
            _newStatus = newStatus;
        }


        // Override object.Equals
        public override bool Equals(object obj)
        {
            return (obj != null && obj is SyncTransitionTuple && this == (SyncTransitionTuple)obj);
        }

        // Override object.GetHashCode
        public override int GetHashCode()
        {
            // For example, two separately built (Update, Deletion) values hash alike and compare
            // equal, while (Deletion, Update) compares unequal to them.
            return Tuple.Create(_currentStatus, _newStatus).GetHashCode();
        }

        // Overload operator ==
        public static bool operator == (SyncTransitionTuple x, SyncTransitionTuple y)
        {
            return x._currentStatus == y._currentStatus && x._newStatus == y._newStatus;

        }

        // Overload operator !=
        public static bool operator !=(SyncTransitionTuple x, SyncTransitionTuple y)
        {
            return !(x == y);
        }
    }
}
