/*
 * Device query that reports whether a network connection is currently available.
 */
namespace TalroVia.Core.Shared.Device;

public interface IDeviceInfoService
{
    bool IsNetworkAvailable();
}
