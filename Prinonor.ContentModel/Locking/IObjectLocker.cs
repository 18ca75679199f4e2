using System;
using System.Threading;
using System.Threading.Tasks;

namespace Prinonor.ContentModel.Locking
{
    /// <summary>
    /// Provides access to a single object locker that handles the locking on all 'typed objects', ensuring unique object IDs per type.
    /// </summary>
    public interface IObjectLocker
    {
        /// <summary>
        /// Attempts to apply an exclusive lock on an object with the specified ID.
        /// </summary>
        /// <typeparam name="T">The type of ID, implementing at least IComparable, IComparable&lt;T&gt; and IEquatable&lt;T&gt;.</typeparam>
        /// <param name="objectType">The type of the known objects.</param>
        /// <param name="id">The ID of the object to lock, which must be unique for the object type given.</param>
        /// <param name="cancellationToken">A token allowing the operation to be cancelled.</param>
        /// <returns>An IObjectLock to indicate a correctly obtained lock and to subsequently invoke Unlock() on to unlock the object.</returns>
        Task<IObjectLock> Lock<T>(Type objectType, T id, CancellationToken cancellationToken) where T : IComparable, IComparable<T>, IEquatable<T>;

        /// <summary>
        /// Attempts to apply an exclusive lock on an object with the specified ID, but returns immediately if already locked without waiting.
        /// </summary>
        /// <typeparam name="T">The type of ID, implementing at least IComparable, IComparable&lt;T&gt; and IEquatable&lt;T&gt;.</typeparam>
        /// <param name="objectType">The type of the known objects.</param>
        /// <param name="id">The ID of the object to lock, which must be unique for the object type given.</param>
        /// <returns>null if failed to return an instance of IObjectLock, which is also returned if the locker is disposed.</returns>
        IObjectLock TryLock<T>(Type objectType, T id) where T : IComparable, IComparable<T>, IEquatable<T>;

        /// <summary>
        /// Determines whether an object with the specified ID is locked or not. Only reads state, does not acquire or release a lock.
        /// </summary>
        /// <typeparam name="T">The type of ID, implementing at least IComparable, IComparable&lt;T&gt; and IEquatable&lt;T&gt;.</typeparam>
        /// <param name="objectType">The type of the known objects.</param>
        /// <param name="id">The ID of the object to lock, which must be unique for the object type given.</param>
        /// <returns>True if locked, false otherwise.</returns>
        bool IsLocked<T>(Type objectType, T id) where T : IComparable, IComparable<T>, IEquatable<T>;
    }
}
