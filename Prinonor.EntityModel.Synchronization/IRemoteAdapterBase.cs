namespace Prinonor.EntityModel.Synchronization
{
  /// <summary>
  /// The untyped view of a remote adapter, as the registry keeps it per synchronizable type.
  /// </summary>
  public interface IRemoteAdapter
  {
  }
}
