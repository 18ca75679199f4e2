/*
 * Popup content for a reference entry, centred in the popup, holding a headline, systems text,
 * features and image sources. Id and IsContentLoaded are plain properties; the others raise change
 * notifications, so filling them after the popup opens updates the view.
 */
using System.Collections.ObjectModel;
using TalroVia.Core.Shared.Database.Models.Reference;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace TalroVia.Core.Pages.Popups.PopupContent
{
    public class ReferenceContentViewModel : ReactiveObject, IPopupContent
    {
        public Guid Id { get; set; }
        [Reactive] public string Headline { get; set; }
        [Reactive] public string Systems { get; set; }
        public bool IsContentLoaded { get; set; }
        [Reactive] public ObservableCollection<ReferenceFeature> Features { get; set; }
        [Reactive] public ObservableCollection<string> Images { get; set; }

        public HorizontalAlignment GetHorizontalAlignmentInPopup()
        {
            return HorizontalAlignment.Center;
        }
    }
}
