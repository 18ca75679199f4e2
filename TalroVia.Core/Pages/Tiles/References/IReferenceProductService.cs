/*
 * Contract for loading the products tied to a reference view model; the returned list may be null.
 */
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Database.Models.Reference;

namespace TalroVia.Core.Pages.Tiles.References
{
    public interface IReferenceProductService
    {
        Task<List<ReferenceProduct>?> GetReferenceProducts(ReferenceContentViewModel reference);
    }
}
