namespace Prinonor.Common.Types.PathInfo
{
  /// <summary>
  /// Pick a path by backup and visibility needs: the data and documents paths are both backed up,
  /// while caches are not and suit non-user data.
  /// </summary>
  public interface IPathInfoProvider
  {
    /// <summary>
    /// Safe place to store file that the user does NOT see
    /// </summary>
    /// <remarks>
    /// This path will be automatically be included in iCloud/iTunes backup
    /// </remarks>
    string ApplicationDataPath { get; }

    /// <summary>
    /// Safe place to store file that the user does see
    /// </summary>
    /// <remarks>
    /// This path will be automatically be included in iCloud/iTunes backup
    /// </remarks>
    string UserDocumentsPath { get; }

    /// <summary>
    /// A place where data can be stored that is not included in backups. Should be used for non-user data.
    /// </summary>
    string CachesPath { get; }
  }

  public interface IPathLookup
  {
    string NamedPath(string name);
  }
}
