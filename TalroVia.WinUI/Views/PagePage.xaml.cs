/*
 * Displays a tile passed in a NavigationContext: it copies the tile's background image to the
 * MainViewModel found in its prior DataContext, records the tile as the shared selected tile, and
 * binds itself to it; grid clicks run the clicked tile's action.
 */
using TalroVia.Core.Pages;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Others;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace TalroVia.WinUI.Views;

public sealed partial class PagePage : Page
{
    public PagePage()
    {
        this.InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        if (e.Parameter is NavigationContext
            {
                Context: ITile tile 
            })
        {
            // Must precede the DataContext assignment, which would replace the MainViewModel this
            // lookup needs.
            this.SetBackgroundImageOfMainPageFromCurrentTile(tile);

            TileViewModelBase.SelectedTile = tile;

            this.DataContext = tile;
        }
    }

    private void SetBackgroundImageOfMainPageFromCurrentTile(ITile tile)
    {
        if (this.DataContext is MainViewModel mainViewModel)
        {
            mainViewModel.ActualImageSource = tile.BackgroundImageSource;
        }
    }

    private void GridView_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (this.DataContext is ITile && e.ClickedItem is ITile model)
        {
            model.InvokeAction();
        }
    }
}
