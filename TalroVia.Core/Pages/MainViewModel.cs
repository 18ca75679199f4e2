/*
 * View model that holds the page tiles for the current language and tracks which page is selected.
 * The constructor wires reactive chains. A change of the store's current language is copied into
 * CurrentLanguage and rebuilds all pages. CurrentLanguage changes are sent to the store through
 * SetLanguage. Any non-null SelectedPage goes through SelectPage, which updates the IsSelected
 * flags. IsBusy is true while the page rebuild runs.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Contracts;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace TalroVia.Core.Pages;

public class MainViewModel : TileViewModelBase
{
    private readonly IPageCreationService _pageCreationService;

    private readonly ObservableCollection<Language> _languages = new();

    [Reactive]
    public PageViewModel SelectedPage { get; set; }

    [Reactive]
    public string ActualImageSource { get; set; }

    [Reactive]
    public Language CurrentLanguage { get; set; }

    [ObservableAsProperty]
    public bool IsBusy { get; }

    [ObservableAsProperty]
    public ObservableCollection<Language> AvailableLanguages { get; }

    public MainViewModel(INavigationService navigationService, IPageCreationService pageCreationService, IAppStore appStore)
    {
        NavigationService = navigationService;
        _pageCreationService = pageCreationService;

        // Sends the language chosen in this view model on to the store.
        var command = ReactiveCommand.Create<Language>(x => appStore.SetLanguage(x));
        var createAllPagesCommand = ReactiveCommand.CreateFromTask<Language>(x => CreateAllPagesAndTiles(x));
        createAllPagesCommand
            .IsExecuting
            .ToPropertyEx(this, x => x.IsBusy);

        var signalWhenPageSelected = ReactiveCommand.Create<PageViewModel>(SelectPage);
        // Every non-null SelectedPage assignment, including the one that picks the first page
        // after a rebuild, runs SelectPage so that the IsSelected flags match.
        this.WhenAnyValue(o => o.SelectedPage)
            .WhereNotNull()
            .InvokeCommand(signalWhenPageSelected);

        appStore
            .WhenAnyValue(x => x.Languages)
            .ToPropertyEx(this, x => x.AvailableLanguages);

        // Do runs before the rebuild command is invoked, so CurrentLanguage already holds the new
        // language when the pages are created.
        appStore
            .WhenAnyValue(x => x.CurrentLanguage)
            .WhereNotNull()
            .Do(lang => CurrentLanguage = lang)
            .InvokeCommand(createAllPagesCommand);

        this
            .WhenAnyValue(x => x.CurrentLanguage)
            .WhereNotNull()
            .InvokeCommand(command);
    }

    private async Task CreateAllPagesAndTiles(Language language)
    {
        // Tiles are cleared before the await, so the old language's pages are gone while the new
        // ones load.
        Tiles.Clear();
        var pages = await _pageCreationService.GetPagesInLanguage(this, language);
        Tiles.AddRange(pages);
        SetFirstPageAndHandleNoData();
    }

    private void SetFirstPageAndHandleNoData()
    {
        // If any pages exist, the first one is selected, its action is invoked and its image is
        // shown. If there are none, the selected tile's content and headline are cleared.
        if (Tiles.Count > 0)
        {
            SelectedPage = (PageViewModel)Tiles[0];
            var firstPage = Tiles[0] as PageViewModel;
            firstPage?.InvokeAction();
            ActualImageSource = firstPage?.ImageSource;
        }
        else
        {
            ClearContentTilesAndHeaderIfNoData();
        }
    }

    private static void ClearContentTilesAndHeaderIfNoData()
    {
        // When SelectedTile is null there is nothing to clear, and both steps are skipped.
        SelectedTile?.Tiles.Clear();
        if (SelectedTile != null)
        {
            SelectedTile.Headline = string.Empty;
        }
    }

    /// <summary>
    /// Does nothing until a page is selected. It moves only when the sibling returned by the parent
    /// is a PageViewModel.
    /// </summary>
    public void SelectNextPage()
    {
        if (SelectedPage != null)
        {
            var nextTile = SelectParentsNextTile();
            if (nextTile is PageViewModel pageViewModel)
            {
                SelectPage(pageViewModel);
            }
        }
    }

    public void SelectPreviousPage()
    {
        if (SelectedPage != null)
        {
            var previousTile = SelectParentsPreviousTile();
            if (previousTile is PageViewModel pageViewModel)
            {
                SelectPage(pageViewModel);
            }
        }
    }

    private void SelectPage(PageViewModel pageViewModel)
    {
        // Clears IsSelected on every page tile first, so the given page ends up as the only tile
        // flagged as selected.
        foreach (var tile in Tiles)
        {
            if (tile is PageViewModel selectedPages)
            {
                selectedPages.IsSelected = false;
            }
        }
        SelectedPage = pageViewModel;
        SelectedPage.IsSelected = true;
    }

    /// <summary>
    /// Invoking this tile itself does nothing.
    /// </summary>
    public override void InvokeAction()
    {
    }
}
