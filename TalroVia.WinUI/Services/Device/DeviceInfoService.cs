using System.Net.NetworkInformation;
using TalroVia.Core.Shared.Device;

namespace TalroVia.WinUI.Services.Device;

/// <summary>
/// Meldet, ob das Gerät mit einem Netzwerk verbunden ist.
/// </summary>
public class DeviceInfoService : IDeviceInfoService
{
    /// <summary>
    /// True when any non-loopback interface is up. It says nothing of whether the internet can be
    /// reached.
    /// </summary>
    public bool IsNetworkAvailable() => NetworkInterface.GetIsNetworkAvailable();
}
