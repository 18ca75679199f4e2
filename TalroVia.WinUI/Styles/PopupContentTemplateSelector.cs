/*
 * Picks a popup's data template from the runtime type of its content. Each template is a settable
 * property, and an item of any other type gets no template.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using TalroVia.Core.Pages.Popups.PopupContent;

namespace TalroVia.WinUI.Styles;

/// <summary>
/// Chooses the popup template for the type of the popup's content.
/// </summary>
public class PopupContentTemplateSelector : DataTemplateSelector
{
    public DataTemplate? WebViewTemplate { get; set; }
    public DataTemplate? ImageTemplate { get; set; }
    public DataTemplate? GalleryTemplate { get; set; }
    public DataTemplate? ReferenceTemplate { get; set; }
    public DataTemplate? ComparisonTemplate { get; set; }
    public DataTemplate? BenefitsTemplate { get; set; }
    public DataTemplate? ProductDetailTemplate { get; set; }

    /// <summary>
    /// The cases are tested in order, so an item that matches two types gets the first. A null item
    /// matches no type pattern and falls to the discard, which gives null.
    /// </summary>
    protected override DataTemplate? SelectTemplateCore(object item) => item switch
    {
        WebViewContent => WebViewTemplate,
        ImageContent => ImageTemplate,
        GalleryContentViewModel => GalleryTemplate,
        ReferenceContentViewModel => ReferenceTemplate,
        ComparisonContent => ComparisonTemplate,
        BenefitsContent => BenefitsTemplate,
        ProductDetailContent => ProductDetailTemplate,
        _ => null
    };

    /// <summary>
    /// The overload that also receives a container ignores it and makes the same choice.
    /// </summary>
    protected override DataTemplate? SelectTemplateCore(object item, DependencyObject container) => SelectTemplateCore(item);
}
