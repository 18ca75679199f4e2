namespace Prinonor.Common.Types.DeviceInfo
{
  /// <summary>
  /// The id is tied to the installation, so a reinstall can change it.
  /// </summary>
  public interface IDeviceIdProvider
  {
    /// <summary>
    /// An identifier that is unique to that device installation. For iPhone, this is the vendor identifier, for Android, it is the android id
    /// </summary>
    string UniqueDeviceId { get; }
  }
}
