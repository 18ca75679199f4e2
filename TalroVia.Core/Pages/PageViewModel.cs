/*
 * A page shown as a tile: invoking it navigates to its linked page, and IsSelected raises change
 * notifications.
 */
using TalroVia.Core.Pages.Tiles;
using ReactiveUI.Fody.Helpers;

namespace TalroVia.Core.Pages;

public class PageViewModel : TileViewModelBase
{
    [Reactive] public bool IsSelected { get; set; }

    public override void InvokeAction()
    {
        NavigateToLinkedPage();
    }
}
