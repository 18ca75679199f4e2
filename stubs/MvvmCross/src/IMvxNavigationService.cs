// Stand-in for MvvmCross.Navigation.IMvxNavigationService: the navigation service a refresh strategy is handed.
namespace MvvmCross.Navigation
{
    public interface IMvxNavigationService
    {
    }
}
