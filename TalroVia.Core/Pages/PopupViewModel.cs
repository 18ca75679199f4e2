/*
 * Shows popup content passed in by navigation and closes it through a back-navigation tile.
 * Navigating here stores the content and its horizontal alignment, then makes sure a back tile
 * sits first in the tile collection. Close clears the content and invokes that tile.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Constants;
using TalroVia.Core.Shared.Contracts;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace TalroVia.Core.Pages;

public class PopupViewModel : TileViewModelBase, INavigationAware
{
    [Reactive] public int HorizontalAlignment { get; set; }
    public IReactiveCommand CloseCommand => ReactiveCommand.Create(Close);
    public IPopupContent? PopupContent { get; private set; }


    public override void InvokeAction()
    {
    }

    public void Close()
    {
        PopupContent = null;
        GetTileFromCollectionIfExists<BackNavigationTileViewModel>()?.InvokeAction();
    }

    public void OnNavigatedTo(object parameter)
    {
        // A parameter that is not popup content keeps the earlier content and alignment, but the
        // back tile is still ensured.
        if (parameter is IPopupContent popUpContent)
        {
            PopupContent = popUpContent;
            HorizontalAlignment = (int)popUpContent.GetHorizontalAlignmentInPopup();
        }

        InsertTileToCollectionIfNotExists<BackNavigationTileViewModel>(0);
    }


    public void OnNavigatedFrom()
    {
    }
}
