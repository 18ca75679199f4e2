/*
 * Popup content for one product's detail view, holding its name, its ProductFeatures entries and
 * optional size limits, centred in the popup. All properties notify bindings through [Reactive],
 * so replacing the name or a collection updates the view.
 */
using System.Collections.ObjectModel;
using TalroVia.Core.Shared.Database.Models.Product;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace TalroVia.Core.Pages.Popups.PopupContent
{
    public class ProductDetailContent : ReactiveObject, IPopupContent
    {
        [Reactive] public double? MaxHeight { get; set; }

        [Reactive] public double? MaxWidth { get; set; }

        [Reactive] public ObservableCollection<ProductFeatures> ProductFeatures { get; set; }
        [Reactive] public string ProductName { get; set; }


        public HorizontalAlignment GetHorizontalAlignmentInPopup()
        {
            return HorizontalAlignment.Center;
        }
    }
}
