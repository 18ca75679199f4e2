/*
 * Bindable popup content that carries a list of benefits and optional size limits, with change
 * notification woven into the [Reactive] properties.
 */
using TalroVia.Core.Shared.Database.Models.Benefit;
using ReactiveUI.Fody.Helpers;
using System.Collections.ObjectModel;

namespace TalroVia.Core.Pages.Popups.PopupContent;

public class BenefitsContent : ReactiveUI.ReactiveObject, IPopupContent
{
    [Reactive] public double? MaxHeight { get; set; }
    [Reactive] public double? MaxWidth { get; set; }
    [Reactive] public ObservableCollection<Benefit> Benefits { get; set; }

    /// <summary>
    /// Benefits popups are always centred horizontally.
    /// </summary>
    public HorizontalAlignment GetHorizontalAlignmentInPopup()
    {
        return HorizontalAlignment.Center;
    }
}
