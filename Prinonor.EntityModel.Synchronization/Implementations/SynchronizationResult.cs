/*
 * Immutable summary of one synchronization run: its start time, end time and the exceptions
 * collected. The run counts as successful when no exceptions were recorded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Prinonor.EntityModel.Synchronization.Implementations
{
    public class SynchronizationResult<Key, Version> : ISynchronizationResult<Key, Version>
        where Key : IComparable, IComparable<Key>, IEquatable<Key>
        where Version : IComparable, IComparable<Version>, IEquatable<Version>
    {
        public DateTimeOffset StartedAt { get; }

        public DateTimeOffset EndedAt { get; }

        /// <summary>
        /// A null exception list and an empty one both count as success.
        /// </summary>
        public bool OverallSuccess => !(Exceptions?.Any()).GetValueOrDefault(false);

        public IReadOnlyCollection<Exception> Exceptions { get; }

        public SynchronizationResult(IEnumerable<Exception> exceptions, DateTimeOffset startedAt, DateTimeOffset endedAt)
        {
            if (exceptions != null)
            {
                // The sequence is copied into a list at construction, so later changes to the
                // source do not alter the result. A null argument leaves Exceptions null.
                this.Exceptions = new ReadOnlyCollection<Exception>(exceptions.ToList());
            }
            StartedAt = startedAt;
            EndedAt = endedAt;
        }
    }
}
