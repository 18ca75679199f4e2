/*
 * Popup content for an image gallery, centred in the popup. Headline and Images notify bindings,
 * while Id and the IsContentLoaded flag are plain properties without change notifications.
 */
using System.Collections.ObjectModel;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace TalroVia.Core.Pages.Popups.PopupContent
{
    public class GalleryContentViewModel : ReactiveObject, IPopupContent
    {
        public Guid Id { get; set; }
        [Reactive] public string Headline { get; set; }
        [Reactive] public ObservableCollection<string> Images { get; set; }
        public bool IsContentLoaded { get; set; }

        public HorizontalAlignment GetHorizontalAlignmentInPopup()
        {
            return HorizontalAlignment.Center;
        }
    }
}
