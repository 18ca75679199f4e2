namespace Prinonor.Common.Types.DeviceInfo
{
    /// <summary>
    /// A basic interface for hardware detection.  
    /// </summary>
    public interface IDeviceInfoProvider : IDeviceIdProvider
    {
        System.Version Version { get; }
        string PlatformName { get; }
        string PlatformVersion { get; }
        Platforms CurrentPlatform { get; }
        string DeviceName { get; } // let's us distinguish between iPad/iPod touch/iPhone

        string FullIdentifier(string buildEnvironment);

        bool IsDevice { get; } // are we a simulator or actual device?
        UserInterfaceIdiom UserInterfaceIdiom { get; } // iOS: Phone or Pad. Android: undefined. Windows: Mobile, Phone, Desktop, Tablet, TV, Surface, Unknown

    }
}
