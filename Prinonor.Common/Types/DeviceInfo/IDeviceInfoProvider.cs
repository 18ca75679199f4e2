using System;

namespace Prinonor.Common.Types.DeviceInfo
{
  /// <summary>
  /// A basic interface for hardware detection.  
  /// </summary>
  public interface IDeviceInfoProvider : IDeviceIdProvider
  {
    // Version of the app that is running currently.
    Version Version { get; }

    // Platform we're running on (iOS, Android, Windows Phone, Windows Store)
    string PlatformName { get; }

    // Version of the current platform
    string PlatformVersion { get; }

    // Platform we're running on (iOS, Android, Windows Phone, Windows Store)
    Platforms CurrentPlatform { get; }

    string FullIdentifier(string buildEnvironment);

    bool IsDevice { get; } // are we a simulator or actual device?

    string DeviceName { get; } // let's us distinguish between iPad/iPod touch/iPhone

    UserInterfaceIdiom UserInterfaceIdiom { get; } // iOS: Phone or Pad. Android: undefined. Windows: Mobile, Phone, Desktop, Tablet, TV, Surface, Unknown
  }

  /// <summary>
  /// Keep the numeric values stable wherever they are stored. Unspecified (0) is also the value of
  /// an uninitialised field.
  /// </summary>
  public enum UserInterfaceIdiom
  {
    Unspecified = 0,
    Phone = 1,
    Tablet = 2,
    TV = 3,
    Car = 4,
    Watch = 5
  }
}
