/*
 * Popup content for comparing products side by side. It holds the products, the feature keys shown
 * as rows, cached values for each key, and optional size limits. Every property raises change
 * notifications through [Reactive], and the content asks to be centred in the popup.
 */
using System.Collections.ObjectModel;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using TalroVia.Core.Shared.Database.Models.Product;
using TalroVia.Core.Pages.Popups.PopupContent.Models;

namespace TalroVia.Core.Pages.Popups.PopupContent
{
    public class ComparisonContent : ReactiveObject, IPopupContent
    {
        [Reactive] public ObservableCollection<Product> Products { get; set; }

        [Reactive] public double? MaxHeight { get; set; }

        [Reactive] public double? MaxWidth { get; set; }

        [Reactive] public ObservableCollection<string> ProductFeatureKeys { get; set; }

        [Reactive] public ObservableCollection<ProductFeatureDictionary> ProductFeatureKeyValueCache { get; set; }

        [Reactive] public int ColumnHeight { get; set; }


        public HorizontalAlignment GetHorizontalAlignmentInPopup()
        {
            return HorizontalAlignment.Center;
        }

        public ComparisonContent()
        {
            // Row height defaults to 25 until it is changed.
            ColumnHeight = 25;
        }
    }
}
