/*
 * Collects device, OS and app runtime facts as strings and renders them as an HTML table or as
 * JSON. Each fact comes from a public static parameterless method that returns a string.
 * GetAllInformationWithoutReflection gathers a fixed set of these into a dictionary keyed by
 * method name, and both the HTML and JSON outputs read that dictionary.
 * GetAllInformationWithReflection builds a similar dictionary by finding every public static
 * string-returning method of the class instead of listing them by hand.
 */
using Prinonor.EntityModel.Synchronization.Services.DeviceInfo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.System;
using Windows.System.Profile;




namespace TalroVia.WinUI.Services;

public class DeviceInfoProvider : IDeviceInfoProvider
{
    /// <summary>
    /// Formats the package version as Major.Minor.Build.Revision, for example 1.4.0.0.
    /// </summary>
    public string GetAppVersion()
    {
        var version = Windows.ApplicationModel.Package.Current.Id.Version;
        return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
    }

    public string GetDeviceInformationAsHtmlTable()
    {
        // The markup is built by appending to this string: the header row is written here, one row
        // is added per entry in the loop, and the table and page are closed after it.
        string html = @"
<html>
<head>
<style>
table, th, td {
	border: 1px solid black;
	border-collapse: collapse;
}
</style>
</head>
<body>
<table>
	<tr>
		<th>Key</th>
		<th>Value</th> 
	</tr>
";
        Dictionary<string, string> deviceInfo = GetAllInformationWithoutReflection();

        foreach (KeyValuePair<string, string> p in deviceInfo)
        {
            string key = p.Key;
            string value = p.Value;

            // Keys are method names, so each one is turned into spaced words before display; for
            // example, AppMemoryUsageInMB becomes "App memory usage in MB".
            key = FromPascalCase(key);

            html += $@"
<tr>
	<td>{key}</td>
	<td>{value}</td> 
</tr>
";

        }


        html += @"</table></body></html>";
        return html;
    }

    public static Dictionary<string, string> GetAllInformationWithReflection()
    {
        Dictionary<string, string> result = new();
        Type? type = typeof(DeviceInfoProvider);
        MethodInfo[]? methods = type.GetMethods(BindingFlags.Static | BindingFlags.Public);
        foreach (MethodInfo? method in methods)
        {
            // Every public static method returning string is invoked with no arguments, so any
            // such method added to the class must take none. The method name becomes the key,
            // matching the nameof keys in GetAllInformationWithoutReflection.
            if (method.ReturnType != typeof(string))
                continue;

            string? methodName = method.Name;
            string? retVal = method.Invoke(null, null).ToString();
            result.Add(methodName, retVal);
        }

        return result;
    }
    private static string FromPascalCase(string input)
    {
        // The pattern splits the input into words: an optional capital followed by lowercase
        // letters; a run of digits with trailing lowercase letters; a run of capitals that ends
        // before a new capitalised word, a digit or a word boundary; or a run of other letters.
        Regex? regex = new Regex(@"[\p{Lu}]?[\p{Ll}]+|[0-9]+[\p{Ll}]*|[\p{Lu}]+(?=[\p{Lu}][\p{Ll}]|[0-9]|\b)|[\p{Lo}]+", RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);
        // Each word is lowercased unless it is all capitals and is also longer than one letter,
        // preceded by a space, or the single letter I. This keeps acronyms: OsBuild gives "Os
        // build", while AppMemoryUsageInMB keeps "MB".
        var result = String.Join(" ", regex.Matches(input).Cast<Match>().Select(match => match.Value.All(Char.IsUpper) && (match.Value.Length > 1 || (match.Index > 0 && input[match.Index - 1] == ' ') || match.Value == "I") ? match.Value : match.Value.ToLower()));
        // Only the first character is raised back to upper case; an empty result is returned
        // unchanged.
        return result.Length > 0 ? Char.ToUpper(result[0]) + result.Substring(1, result.Length - 1) : result;
    }

    public string GetDeviceInformationAsJson()
    {
        var deviceInfo = GetAllInformationWithoutReflection();
        return JsonConvert.SerializeObject(deviceInfo);
    }

    public static Dictionary<string, string> GetAllInformationWithoutReflection()
    {
        return new Dictionary<string, string>
        {
            {nameof(AppUptime), AppUptime()},
            {nameof(AppMemoryUsageInMB), AppMemoryUsageInMB()},
            {nameof(AppMemoryUsageLevel), AppMemoryUsageLevel()},
            {nameof(AvailableMemoryInMB), AvailableMemoryInMB()},
            {nameof(DeviceFamily), DeviceFamily()},
            {nameof(DeviceModel), DeviceModel()},
            {nameof(DeviceOemName), DeviceOemName()},
            {nameof(FirstUseTime), FirstUseTime()},
            {nameof(LaunchCount), LaunchCount()},
            {nameof(LastLaunchTime), LastLaunchTime()},
            {nameof(OperatingSystemArchitecture), OperatingSystemArchitecture()},
            {nameof(OsBuild), OsBuild()},
            {nameof(OsName), OsName()},
            {nameof(OsVersion), OsVersion()}
        };
    }

    public static string DeviceModel()
    {
        var CppClient = new EasClientDeviceInformation();
        // Falls back to the SKU when the product name is null or empty.
        return string.IsNullOrEmpty(CppClient.SystemProductName) ? CppClient.SystemSku : CppClient.SystemProductName;
    }

    public static string DeviceOemName()
    {
        var CppClient = new EasClientDeviceInformation();
        return CppClient.SystemManufacturer;
    }

    public static string OsName()
    {
        var CppClient = new EasClientDeviceInformation();
        return CppClient.OperatingSystem;
    }

    public static string OsBuild()
    {
        string version = AnalyticsInfo.VersionInfo.DeviceFamilyVersion;
        ulong v = ulong.Parse(version);
        ulong v1 = (v & 0xFFFF000000000000L) >> 48;
        ulong v2 = (v & 0x0000FFFF00000000L) >> 32;
        ulong v3 = (v & 0x00000000FFFF0000L) >> 16;
        ulong v4 = (v & 0x000000000000FFFFL);
        return $"{v1}.{v2}.{v3}.{v4}";
    }

    public static string OsVersion()
    {
        string version = AnalyticsInfo.VersionInfo.DeviceFamilyVersion;
        // Uses the same unpacking as OsBuild but drops the lowest 16-bit field, so the same
        // example value gives "1.2.3".
        ulong v = ulong.Parse(version);
        ulong v1 = (v & 0xFFFF000000000000L) >> 48;
        ulong v2 = (v & 0x0000FFFF00000000L) >> 32;
        ulong v3 = (v & 0x00000000FFFF0000L) >> 16;
        return $"{v1}.{v2}.{v3}";
    }

    public static string AppUptime()
    {
        return CommunityToolkit.WinUI.Helpers.SystemInformation.Instance.AppUptime.ToString();
    }

    /// <summary>
    /// Get amount of available RAM on device
    /// </summary>
    public static string AvailableMemoryInMB()
    {
        return CommunityToolkit.WinUI.Helpers.SystemInformation.Instance.AvailableMemory.ToString();

    }

    public static string FirstUseTime()
    {
        return CommunityToolkit.WinUI.Helpers.SystemInformation.Instance.FirstUseTime.ToString();
    }

    public static string LaunchCount()
    {
        return CommunityToolkit.WinUI.Helpers.SystemInformation.Instance.LaunchCount.ToString();
    }

    public static string LastLaunchTime()
    {
        return CommunityToolkit.WinUI.Helpers.SystemInformation.Instance.LastLaunchTime.ToString();
    }

    public static string OperatingSystemArchitecture()
    {
        return CommunityToolkit.WinUI.Helpers.SystemInformation.Instance.OperatingSystemArchitecture.ToString();
    }

    public static string DeviceFamily()
    {
        return CommunityToolkit.WinUI.Helpers.SystemInformation.Instance.DeviceFamily;
    }

    /// <summary>
    /// Get amount of RAM the app is using, in MB
    /// </summary>
    public static string AppMemoryUsageInMB()
    {
        // AppMemoryUsage is in bytes, and dividing twice by 1024 as float gives megabytes with any
        // fraction kept; for example, 52428800 bytes gives "50".
        return (MemoryManager.AppMemoryUsage / 1024f / 1024f).ToString();
    }

    public static string AppMemoryUsageLevel()
    {
        return MemoryManager.AppMemoryUsageLevel.ToString();
    }
}
