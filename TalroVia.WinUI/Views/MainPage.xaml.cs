/*
 * Hosts the ContentFrame and hands it to the shared navigation service. It turns an inertial
 * horizontal swipe on that frame into a previous or next page selection on the MainViewModel, and
 * it updates the background image and plays a brush animation when a page entry is clicked. Swipes
 * are ignored while the shared selected tile is a popup or product tile.
 */
using CommunityToolkit.WinUI.UI.Animations;

using TalroVia.Core.Pages;
using TalroVia.Core.Pages.Tiles;

using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

using System;


namespace TalroVia.WinUI.Views;

public sealed partial class MainPage : Page
{
    /// <summary>
    /// Set after the first page change of a gesture and cleared in
    /// ContentFrame_ManipulationCompleted, so each gesture changes the page once.
    /// </summary>
    bool _isSwiped ;

    public MainPage()
    {
        this.InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);

        if (this.DataContext is MainViewModel)
        {
            TileViewModelBase.NavigationService.SetFrameContent(this.ContentFrame);
        }
    }

    private void ContentFrame_ManipulationDelta(object sender, ManipulationDeltaRoutedEventArgs e)
    {
        if (IsPopupTile() || IsProductDetailTile()) return;

        this.Swipe(e);
    }

    private static bool IsPopupTile()
    {
        ITile? selectedTile = TileViewModelBase.SelectedTile;

        // An is test cannot name an open generic, so the generic type definition is compared to
        // match PopupTileViewModel with any type argument.
        return selectedTile is not null && selectedTile.GetType().IsGenericType && selectedTile.GetType().GetGenericTypeDefinition() == typeof(PopupTileViewModel<>);
    }

    private static bool IsProductDetailTile()
    {
        return TileViewModelBase.SelectedTile is ProductTileViewModel;
    }


    private void Swipe(ManipulationDeltaRoutedEventArgs e)
    {
        if (e.IsInertial && !_isSwiped)
        {
            double swipedDistance = e.Cumulative.Translation.X;

            // Example: a cumulative X of 80 returns here without setting the flag, so a later
            // inertial delta whose cumulative X reaches 150 can still switch pages.
            if (IsSwipeDistanceToSmall(swipedDistance, 100)) return;

            // A positive X such as 150 selects the previous page, and -150 selects the next.
            if (IsRightSwipe(swipedDistance))
            {
                ((MainViewModel)this.DataContext).SelectPreviousPage();
            }
            else
            {
                ((MainViewModel)this.DataContext).SelectNextPage();
            }

            _isSwiped = true;
        }
    }

    private static bool IsRightSwipe(double swipedDistance)
    {
        return swipedDistance > 0;
    }

    private static bool IsSwipeDistanceToSmall(double swipedDistance, int minSwipeDistance)
    {
        return Math.Abs(swipedDistance) <= minSwipeDistance;
    }

    private void ContentFrame_ManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
    {
        _isSwiped = false;
    }

    private async void ListView_Clicked(object sender, ItemClickEventArgs e)
    {
        if (e.ClickedItem is PageViewModel pageViewModel &&
            this.DataContext is MainViewModel mainViewModel &&
            TileViewModelBase.SelectedTile.Id != pageViewModel.Id)
        {
            pageViewModel.InvokeAction();

            mainViewModel.ActualImageSource = pageViewModel.ImageSource;

            // The animation plays only if invoking the action did not already make this page the
            // selected one.
            if (mainViewModel.SelectedPage.Id != pageViewModel.Id)
            {
                await this.AnimatedInBrushStoryboard.BeginAsync();
            }
        }
    }

    private void ComboBox_Loaded(object? sender, RoutedEventArgs e)
    {
        if (this.DataContext is MainViewModel viewModel && sender is ComboBox comboBox)
        {
            comboBox.SelectedItem = viewModel.CurrentLanguage;
        }
    }
}
