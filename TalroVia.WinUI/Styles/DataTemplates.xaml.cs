/*
 * Code-behind whose constructor loads this resource dictionary's XAML markup.
 */
using Microsoft.UI.Xaml;

namespace TalroVia.WinUI.Styles;

public partial class DataTemplates : ResourceDictionary
{
    public DataTemplates()
    {
        this.InitializeComponent();
    }
}
