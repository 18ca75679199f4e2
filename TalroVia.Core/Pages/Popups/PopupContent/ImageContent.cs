/*
 * Popup content that shows a single image source with optional size limits, stretched across the
 * popup.
 */
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace TalroVia.Core.Pages.Popups.PopupContent
{
    public class ImageContent : ReactiveObject, IPopupContent
    {
        [Reactive] public string Source { get; set; }

        [Reactive] public double? MaxHeight { get; set; }

        [Reactive] public double? MaxWidth { get; set; }

        public HorizontalAlignment GetHorizontalAlignmentInPopup()
        {
            return HorizontalAlignment.Stretch;
        }

        public ImageContent()
        {
            // Empty rather than null until a source is assigned.
            Source = string.Empty;
        }

    }
}
