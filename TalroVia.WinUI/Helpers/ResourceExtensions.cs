/*
 * Looks a string up as a key in the app's default resource map, through one ResourceLoader that
 * every call shares.
 */
using Microsoft.Windows.ApplicationModel.Resources;

namespace TalroVia.WinUI.Helpers;

public static class ResourceExtensions
{
    private static readonly ResourceLoader ResourceLoader = new();

    public static string GetLocalized(this string resourceKey) => ResourceLoader.GetString(resourceKey);
}
