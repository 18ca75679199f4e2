/*
 * Code-behind that loads the benefits data templates from the paired XAML.
 */
using Microsoft.UI.Xaml;

namespace TalroVia.WinUI.Styles.Templates.Benefits;

public partial class BenefitsDataTemplates : ResourceDictionary
{
    public BenefitsDataTemplates()
    {
        this.InitializeComponent();
    }
}
