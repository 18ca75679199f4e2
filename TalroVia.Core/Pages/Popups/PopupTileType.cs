/*
 * Kinds of tile that open a popup, including comparison and benefit tiles.
 */
namespace TalroVia.Core.Pages.Popups
{
    public enum PopupTileType
    {
        Default,
        Comparison,
        Benefit
    }
}
