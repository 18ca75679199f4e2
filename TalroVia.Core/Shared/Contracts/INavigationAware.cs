/*
 * Callbacks for an object told when navigation arrives at it, with a parameter, and when it
 * leaves.
 */
namespace TalroVia.Core.Shared.Contracts
{
    public interface INavigationAware
    {
        void OnNavigatedTo(object parameter);
        void OnNavigatedFrom();
    }
}
