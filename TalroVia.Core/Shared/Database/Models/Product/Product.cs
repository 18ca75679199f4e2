/*
 * Product view model in which only Features is reactive. Replacing that collection notifies
 * observers, but changing Id, Name or ImageSource raises no notification.
 */
using System.Collections.ObjectModel;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace TalroVia.Core.Shared.Database.Models.Product;

public class Product : ReactiveObject
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    
    [Reactive]
    public ObservableCollection<ProductFeatures> Features { get; set; }

    public string? ImageSource { get; set; } = "/Assets/Images/dummy.jpeg";
}
