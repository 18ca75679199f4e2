using Prinonor.EntityModel.Generics;

namespace Prinonor.EntityModel.Synchronization {
  /// <summary>
  /// An instance of a synchronization context is used by every entity synchronization process to provide context
  /// - The repositories to use
  /// - Possible other services required to make the synchronization works.
  /// </summary>
  /// <remarks>
  /// This interface is intended to be used when Dependency Injection cannot be used.
  /// If possible, prefer class constructor injection over using this object.
  /// </remarks>
  public interface ISynchronizationContext
  {
    IVersionStorage VersionStorage { get; }

    /// <summary>
    /// SyncStateEntityManager can be built from this and StatusConstraintsCollection to get
    /// status-aware repositories.
    /// </summary>
    IEntityManager EntityManager { get; }

    IRemoteAdapterRegistry RemoteAdapterRegistry { get; }

    ISynchronizableStatusConstraintsCollection StatusConstraintsCollection { get; }

    IEntitySynchronizationErrorSetter ErrorSetter { get; }
  }
}
