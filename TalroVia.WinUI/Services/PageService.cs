/*
 * Maps view-model types to the WinUI page types that display them, keyed by each view model's full
 * type name. The constructor registers every mapping up front, and GetPageType looks up the page
 * for a key. Several tile view models share PagePage.
 */
using TalroVia.Core.Pages;
using TalroVia.Core.Pages.Popups;
using TalroVia.WinUI.Contracts.Services;
using TalroVia.WinUI.Views;
using TalroVia.WinUI.Views.Popups;
using ReactiveUI;
using System;
using System.Collections.Generic;

namespace TalroVia.WinUI.Services;
public class PageService : IPageService
{
    /// <summary>
    /// Keyed by the view model's Type.FullName; reads and writes both take a lock on this
    /// dictionary.
    /// </summary>
    private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>();

    public PageService()
    {
        Configure<SyncViewModel, SyncPage>();
        Configure<MainViewModel, MainPage>();
        Configure<PageViewModel, PagePage>();
        Configure<TalroVia.Core.Pages.Tiles.NavigationTileViewModel, PagePage>();
        Configure<TalroVia.Core.Pages.Tiles.ProductTileViewModel, PagePage>();
        Configure<TalroVia.Core.Pages.Tiles.BackNavigationTileViewModel, PagePage>();
        Configure<PopupViewModel, PopupPage>();
        Configure<DetailViewModel, DetailPage>();
        Configure<NoDataPopupViewModel, NoDataPopup>();
    }




    public Type GetPageType(string key)
    {
        Type? pageType;
        lock (_pages)
        {
            // An unknown key throws ArgumentException instead of returning null, so a caller never
            // gets a missing page type.
            if (!_pages.TryGetValue(key, out pageType))
            {
                throw new ArgumentException($"Page not found: {key}. Did you forget to call PageService.Configure?");
            }
        }

        return pageType;
    }

    private void Configure<VM, V>()
        where VM : ReactiveObject
        where V : Microsoft.UI.Xaml.Controls.Page
    {
        lock (_pages)
        {
            var key = typeof(VM).FullName!;
            // Registering the same view model twice throws, so each key maps to exactly one page.
            if (_pages.ContainsKey(key))
            {
                throw new ArgumentException($"The key {key} is already configured in PageService");
            }

            var type = typeof(V);
            _pages.Add(key, type);
        }
    }
}
