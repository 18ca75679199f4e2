/*
 * Reports the app version and device details, formatted either as JSON or as an HTML table.
 */
namespace Prinonor.EntityModel.Synchronization.Services.DeviceInfo
{
    public interface IDeviceInfoProvider
    {
        string GetAppVersion();
        string GetDeviceInformationAsJson();
        string GetDeviceInformationAsHtmlTable();
    }
}
