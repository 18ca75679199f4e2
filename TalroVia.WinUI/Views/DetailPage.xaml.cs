/*
 * Shows a detail view reached by navigation: it takes a NavigationContext, copies the product
 * tile's background image to the MainViewModel held in its current DataContext, then binds itself
 * to the context's payload; clicked grid items run their own tile action.
 */
using CommunityToolkit.WinUI.UI.Animations;

using TalroVia.Core.Pages;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Others;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Navigation;

using ReactiveUI;


namespace TalroVia.WinUI.Views;

public sealed partial class DetailPage : Page
{
    public DetailPage()
    {
        this.InitializeComponent();
    }

    /// <inheritdoc />
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        if (e.Parameter is NavigationContext navigationContext)
        {
            // Runs before the rebinding below, since it finds the MainViewModel only in the
            // DataContext held before that line replaces it.
            this.SetBackgroundImageOfMainPage(navigationContext);
            this.DataContext = navigationContext.Context;
        }
    }

    private void SetBackgroundImageOfMainPage(NavigationContext navigationContext)
    {
        // A null image keeps the current background.
        if (this.DataContext is MainViewModel mainViewModel
            && navigationContext.Parameter is ProductTileViewModel productTileViewModel
            && productTileViewModel.BackgroundImageSource != null)
        {
            mainViewModel.ActualImageSource = productTileViewModel.BackgroundImageSource;
        }
    }

    private void GridView_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (e.ClickedItem is ITile model)
        {
            model.InvokeAction();
        }
    }
}
