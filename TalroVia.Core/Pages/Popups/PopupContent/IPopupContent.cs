/*
 * Common contract for popup bodies, each telling the popup how to align it horizontally.
 */
namespace TalroVia.Core.Pages.Popups.PopupContent
{
    public interface IPopupContent
    {
        HorizontalAlignment GetHorizontalAlignmentInPopup();
    }
}
