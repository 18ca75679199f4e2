/*
 * Contract for building a benefits popup tile for an id; the result may be null.
 */
using TalroVia.Core.Pages.Popups.PopupContent;

namespace TalroVia.Core.Pages.Tiles.Benefits
{
    public interface IBenefitTileService
    {
        public Task<PopupTileViewModel<BenefitsContent>?> GetBenefitsForTiles(Guid id);
    }
}
