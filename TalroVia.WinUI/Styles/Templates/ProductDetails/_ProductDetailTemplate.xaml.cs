/*
 * Code-behind that loads the product detail templates from the paired XAML markup.
 */
using Microsoft.UI.Xaml;

namespace TalroVia.WinUI.Styles.Templates.ProductDetails;

public partial class ProductDetailTemplate : ResourceDictionary
{
    public ProductDetailTemplate()
    {
        this.InitializeComponent();
    }
}
