/*
 * Name/value pair for a product; neither property raises change notifications.
 */
using ReactiveUI;

namespace TalroVia.Core.Shared.Database.Models.Product;

public class ProductFeatures : ReactiveObject
{
    public string name { get; set; }
    public string value { get; set; }
}
