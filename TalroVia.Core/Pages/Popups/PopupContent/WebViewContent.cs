/*
 * Popup content hosting a web view, stretched across the popup, with a URL, optional height and
 * width, and optional WebViewContentData.
 */
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace TalroVia.Core.Pages.Popups.PopupContent
{
    public class WebViewContent : ReactiveObject, IPopupContent
    {
        [Reactive] public string Url { get; set; }

        [Reactive] public double? Height { get; set; }

        [Reactive] public double? Width { get; set; }

        [Reactive] public WebViewContentData? WebViewData { get; set; }

        public HorizontalAlignment GetHorizontalAlignmentInPopup()
        {
            return HorizontalAlignment.Stretch;
        }

        public WebViewContent()
        {
            // Empty rather than null until a URL is assigned.
            Url = string.Empty;
        }
    }
}
