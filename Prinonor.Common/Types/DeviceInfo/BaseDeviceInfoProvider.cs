/*
 * Base class for device info providers; the platform-specific facts are supplied by subclasses,
 * and FullIdentifier combines them into one display string.
 */
namespace Prinonor.Common.Types.DeviceInfo
{
    public abstract class BaseDeviceInfoProvider : IDeviceInfoProvider
    {
        public abstract System.Version Version { get; }
        public abstract string PlatformName { get; }
        public abstract string PlatformVersion { get; }
        public abstract Platforms CurrentPlatform { get; }
        public abstract string DeviceName { get; }
        public abstract string UniqueDeviceId { get; }
        public abstract bool IsDevice { get; }
        public abstract UserInterfaceIdiom UserInterfaceIdiom { get; }

        public string FullIdentifier(string buildEnvironment)
        {
            var version = Version.ToString(3); // We always show 3 components.
            
            return string.Format("Version {0} ({1} {2}) {3}", version,
                PlatformName, PlatformVersion, buildEnvironment);
        }
    }
}
