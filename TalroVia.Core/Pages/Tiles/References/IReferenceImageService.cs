/*
 * Contract for loading the images of a reference view model; the returned list may be null.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Database.Models.Reference;

namespace TalroVia.Core.Pages.Tiles.References
{
    public interface IReferenceImageService
    {
        public Task<List<ReferenceImage>?> GetReferenceImages(ReferenceContentViewModel reference);
    }
}
