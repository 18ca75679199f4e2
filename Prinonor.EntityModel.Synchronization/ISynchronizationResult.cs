/*
 * Summary of one synchronization run, exposed read-only: start and end times, an overall success
 * flag and the collected exceptions.
 */
using System;
using System.Collections.Generic;

namespace Prinonor.EntityModel.Synchronization
{
    public interface ISynchronizationResult<Key, Version>
        where Key : System.IComparable, System.IComparable<Key>, System.IEquatable<Key>
        where Version : System.IComparable, System.IComparable<Version>, System.IEquatable<Version>
    {
        DateTimeOffset StartedAt { get; }
        DateTimeOffset EndedAt { get; }
        bool OverallSuccess { get; }
        IReadOnlyCollection<Exception> Exceptions { get; }
    }
}
