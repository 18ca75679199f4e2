/*
 * Code-behind that loads the references template dictionary from its XAML.
 */
using Microsoft.UI.Xaml;

namespace TalroVia.WinUI.Styles.Templates.References;

public partial class ReferencesTemplate : ResourceDictionary
{
    public ReferencesTemplate()
    {
        this.InitializeComponent();
    }
}
