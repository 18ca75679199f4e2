/*
 * Code-behind that loads the popup content templates from the XAML.
 */
using Microsoft.UI.Xaml;

namespace TalroVia.WinUI.Styles.Templates.Popup;

public partial class PopupContentTemplate : ResourceDictionary
{
    public PopupContentTemplate()
    {
        this.InitializeComponent();
    }
}
