/*
 * An event contract for resource reloads; handlers receive only the sender.
 */
namespace Prinonor.MvvmCross.Plugins.Localisation
{
    public interface IResourcesChanged
    {
        event ResourcesChangedEventHandler ResourcesChanged;
    }

    public delegate void ResourcesChangedEventHandler(object sender);
}
