/*
 * Contract for filling a reference view model's features asynchronously.
 */
using TalroVia.Core.Pages.Popups.PopupContent;

namespace TalroVia.Core.Pages.Tiles.References
{
    public interface IReferenceFeatureService
    {
        public Task FillFeaturesForReference(ReferenceContentViewModel reference);
    }
}
