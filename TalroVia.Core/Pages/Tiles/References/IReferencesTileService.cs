/*
 * Contract for resolving the reference behind a tile and for filling a reference view model's
 * content asynchronously.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Database.Models.Reference;

namespace TalroVia.Core.Pages.Tiles.References
{
    public interface IReferencesTileService
    {
        public Task<Shared.Database.Models.Reference.Reference> GetReferenceFromTile(Tile tile);

        public Task FillReferenceContent(ReferenceContentViewModel reference);
    }
}
