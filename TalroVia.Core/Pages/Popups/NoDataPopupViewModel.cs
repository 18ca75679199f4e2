/*
 * Popup view model that shows an IPopupContent handed over on navigation and, when closed, clears
 * that content and fires the back-navigation tile so the popup is left the same way as pressing
 * back.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Contracts;
using ReactiveUI;

namespace TalroVia.Core.Pages.Popups;

public class NoDataPopupViewModel : TileViewModelBase,  INavigationAware
{
    /// <summary>
    /// A new command is built on every read of this property, so each binding gets its own command
    /// instance.
    /// </summary>
    public IReactiveCommand CloseCommand => ReactiveCommand.Create(Close);
    public IPopupContent PopupContent { get; private set; }

    public override void InvokeAction()
    {
        //Do nothing
    }

    public void OnNavigatedFrom()
    {
        //Do nothing
    }
    public void Close()
    {
        PopupContent = null;
        var backnavigationTile = this.GetTileFromCollectionIfExists<BackNavigationTileViewModel>();
        backnavigationTile?.InvokeAction();
    }
    public void OnNavigatedTo(object parameter)
    {
        if (parameter is IPopupContent popupContent)
        {
            PopupContent = popupContent;
        }
       // The back tile is put first in the tile collection only if it is missing, so repeated
       // navigations do not stack duplicates; this runs even when the parameter is not popup
       // content, and then the earlier content stays.
       this.InsertTileToCollectionIfNotExists<BackNavigationTileViewModel>(0);
    }
}
