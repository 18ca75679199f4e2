/*
 * Navigation by page key with a parameter, back navigation, direct frame content replacement, and
 * a main-page shortcut.
 */
namespace TalroVia.Core.Shared.Contracts
{
    public interface INavigationService 
    {
        bool NavigateTo(string pageKey, object parameter, bool clearNavigation = false);
        bool GoBack();
        void SetFrameContent(object content);
        void NavigateToMainPage();
    }
}
