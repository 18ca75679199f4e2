/*
 * The base for all tiles. It holds bindable display data, a child tile collection and the page
 * Type and ids. Two static members are shared by every tile: the current selection and the
 * navigation service. The static helpers step through the selected tile's siblings to find the
 * next or previous page tile. NavigateTo resolves a view model from the Ioc.Default container when
 * no context is given. FetchTilesIfDontExist loads child tiles through the tile service at most
 * once per instance.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using DynamicData;
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Shared.Constants;
using TalroVia.Core.Shared.Contracts;
using TalroVia.Core.Shared.Database.Models;
using TalroVia.Core.Shared.Others;
using TalroVia.Core.Shared.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace TalroVia.Core.Pages.Tiles;

public abstract class TileViewModelBase : ReactiveObject, ITile
{
    [Reactive] public string Headline { get; set; }
    [Reactive] public string ImageSource { get; set; }
    [Reactive] public ObservableCollection<ITile> Tiles { get; set; } = new();
    public Guid Id { get; set; }
    /// <summary>
    /// Static, so one selection is shared by all tile instances. Popup and product tiles set it
    /// when invoked, and the sibling navigation helpers read it.
    /// </summary>
    public static ITile SelectedTile { get; set; }
    /// <summary>
    /// Every navigation here uses null-conditional calls, so nothing happens until this is
    /// assigned.
    /// </summary>
    public static INavigationService NavigationService { get; set; }
    public ITile Parent { get; set; }
    public Guid? ChildPageId { get; set; } = null;
    public Guid ImageId { get; set; } = Guid.Empty;
    public Guid backgroundImageId { get; set; } = Guid.Empty;
    public PageType Type { get; set; }
    public Guid? LanguageId { get; set; } = null;
    public TileType TileType { get; set; }
    [Reactive] public bool IsBusy { get; set; }
    [Reactive] public string BackgroundImageSource { get; set; }

    /// <summary>
    /// Assigned by subclass constructors. FetchTilesIfDontExist calls it without a null check.
    /// </summary>
    protected ITileService _tileService;
    private bool _isTilesFetched;

    public abstract void InvokeAction();

    /// <summary>
    /// Wraps around at the end. With four siblings and the selection at index 3, nextIndex becomes
    /// 4, which exceeds 3 and resets to 0. A selection missing from the list gives IndexOf -1, so
    /// the scan starts at 0.
    /// </summary>
    public static ITile SelectParentsNextTile()
    {
        if (SelectedTile != null && SelectedTile.Parent != null) {
            var nextIndex = SelectedTile.Parent.Tiles.IndexOf(SelectedTile) + 1;
            if (nextIndex > SelectedTile.Parent.Tiles.Count - 1) {
                nextIndex = 0;
            }
            return NavigateToParentTileByIndex(nextIndex);
        }
        return null;
    }

    public static ITile SelectParentsPreviousTile()
    {
        if (SelectedTile != null && SelectedTile.Parent != null) {
            // Wraps to the last sibling. With four siblings and the selection at index 0, -1
            // becomes 3, and the scan then runs backwards.
            var previousIndex = SelectedTile.Parent.Tiles.IndexOf(SelectedTile) - 1;
            if (previousIndex < 0) {
                previousIndex = SelectedTile.Parent.Tiles.Count - 1;
            }
            return NavigateToParentTileByIndex(previousIndex, -1);
        }
        return null;
    }

    private static ITile NavigateToParentTileByIndex(int index, int direction = 1)
    {
        if (SelectedTile != null && SelectedTile.Parent != null) {
            // The scan moves in the given direction and stops at either end without wrapping.
            // Going forward from index 2 of four, only 2 and 3 are checked. It returns null when
            // no navigation or page tile is found.
            for (int i = index; i >= 0 && i < SelectedTile.Parent.Tiles.Count; i += direction) {
                var nextTileViewModel = SelectedTile.Parent.Tiles[i];
                if (nextTileViewModel is NavigationTileViewModel or PageViewModel) {
                    // The current page is left first, and the found tile is then opened as a
                    // PageViewModel context.
                    NavigationService?.GoBack();
                    NavigateTo<PageViewModel>(nextTileViewModel);
                    return nextTileViewModel;
                }
            }
        }
        return null;
    }

    protected void NavigateToLinkedPage()
    {
        // The navigation key is the runtime type's full name, so each subclass opens its own page
        // with this tile as context.
        var type = GetType();
        if (type != null && type.FullName != null)
            NavigationService?.NavigateTo(type.FullName, NavigationContext.Create(this));
    }

    protected static void NavigateTo<T>(ITile context = null, object parameter = null)
        where T : class, ITile
    {
        var type = typeof(T);
        if (type.FullName is not null) {
            // Without a context, T is taken from the container. GetRequiredService throws when T
            // is not registered.
            context ??= Ioc.Default.GetRequiredService<T>();
            NavigationService?.NavigateTo(type.FullName, NavigationContext.Create(context, parameter));
        }
    }
  
    protected T GetTileFromCollectionIfExists<T>()
        where T : ITile
       => (T)Tiles.FirstOrDefault(o => o is T);

    protected void InsertTileToCollectionIfNotExists<T>(int index = 0)
        where T : ITile
    {
        if (Tiles.Any(o => o is T) == false) {
            // Activator.CreateInstance<T> needs a public parameterless constructor, or it throws.
            var tile = Activator.CreateInstance<T>();
            Tiles.Insert(index, tile);
        }
    }

    protected void InsertPopupWebViewTileToCollectionIfNotExists(PopupTileType popupTileType, int index = 0)
    {
        // Adds a tile only when no web-view popup of this type exists and the page Type is unset
        // or Services. Of all the types, only Benefit creates a tile.
        if (Tiles.Any(o => o is PopupTileViewModel<WebViewContent> webView && webView.PopupTileType == popupTileType) == false 
            && (Type == default || Type == PageType.Services))
        {
            string url = string.Empty;
            if (popupTileType == PopupTileType.Benefit)
            {
                url = "https://www.google.com/search?q=Benefit";
                var webViewContent = new WebViewContent(){ Url = url };
                var popupTileModel = new PopupTileViewModel<WebViewContent>(webViewContent){ PopupTileType = popupTileType };
                Tiles.Insert(index, popupTileModel);
            }
        }
    }


    public async Task FetchTilesIfDontExist()
    {
        if (!_isTilesFetched) {
            // A null ChildPageId returns without setting the flag, so a later call tries again.
            // The flag is set only after AddRange, so a failed fetch is retried too.
            if (ChildPageId is null) return;
            var foundTiles = await _tileService.GetTilesForPage(ChildPageId.Value, this);
            Tiles.AddRange(foundTiles);
            _isTilesFetched = true;
        }
    }
}
