using System;

namespace Prinonor.Common.Types.DeviceInfo
{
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

    bool IsDevice { get; }

    string DeviceName { get; }

    UserInterfaceIdiom UserInterfaceIdiom { get; }
  }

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
