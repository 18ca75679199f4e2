/*
 * Code-behind that loads the navigation tile template dictionary from its XAML markup.
 */
using Microsoft.UI.Xaml;

namespace TalroVia.WinUI.Styles.Templates.Navigation;

public partial class NavigationTileTemplate : ResourceDictionary
{
    public NavigationTileTemplate()
    {
        this.InitializeComponent();
    }
}
