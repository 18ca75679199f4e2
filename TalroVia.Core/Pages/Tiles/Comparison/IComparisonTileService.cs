/*
 * Contract for building one comparison popup tile from the selected tiles.
 */
using TalroVia.Core.Pages.Popups.PopupContent;

namespace TalroVia.Core.Pages.Tiles.Comparison
{
    public interface IComparisonTileService
    {
        public Task<PopupTileViewModel<ComparisonContent>> GetComparisonTile(List<ITile> tiles);
    }
}
