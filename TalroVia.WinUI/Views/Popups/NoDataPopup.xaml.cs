using TalroVia.Core.Pages;
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Shared.Others;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
namespace TalroVia.WinUI.Views.Popups;
public sealed partial class NoDataPopup : Page
{
    // receives the current parameter from the currently active popup tree, can only be one at a time
    private object? _parameter;

    public NoDataPopup()
    {
        this.InitializeComponent();
    }
    /// <summary>
    /// Only a NavigationContext parameter sets the DataContext; any other parameter leaves the page
    /// and _parameter unchanged.
    /// </summary>
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Receives the viewmodel and its parameter from the child page via the Popup Frame & Container
        if (e.Parameter is NavigationContext navigationContext)
        {
            // Set DataContext directly in xaml not possible, contentControl would not get the context...
            this.DataContext = navigationContext.Context;
            _parameter = navigationContext.Parameter;
        }
    }
}
