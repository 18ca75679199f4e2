/*
 * Code-behind that loads the comparison data templates from the paired XAML markup.
 */
using Microsoft.UI.Xaml;

namespace TalroVia.WinUI.Styles.Templates.Comparison;

public partial class ComparisonDataTemplates : ResourceDictionary
{
    public ComparisonDataTemplates()
    {
        this.InitializeComponent();
    }
}
