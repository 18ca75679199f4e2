/*
 * A tile whose action goes back one page, and does nothing when no NavigationService is set.
 */
namespace TalroVia.Core.Pages.Tiles
{
    public class BackNavigationTileViewModel : TileViewModelBase
    {
        public override void InvokeAction()
        {
            NavigationService?.GoBack();
        }
    }
}
