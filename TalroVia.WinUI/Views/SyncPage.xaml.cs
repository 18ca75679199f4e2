/*
 * Code-behind for a page whose UI is defined entirely in its XAML markup.
 */
using TalroVia.Core.Pages;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace TalroVia.WinUI.Views;

public sealed partial class SyncPage : Page
{
    public SyncPage()
    {
        this.InitializeComponent();
    }
}
