/*
 * Code-behind that loads the gallery template dictionary from its XAML.
 */
using Microsoft.UI.Xaml;

namespace TalroVia.WinUI.Styles.Templates.Gallery;

public partial class GalleryTemplate : ResourceDictionary
{
    public GalleryTemplate()
    {
        this.InitializeComponent();
    }
}
