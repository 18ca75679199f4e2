/*
 * A tile that stands for a page of child tiles. Invoking it navigates to a page keyed by its own
 * type. When that page is shown, OnNavigatedTo loads the child tiles once and puts a back tile at
 * the front. On systems pages it may also add a comparison tile and a benefit tile right after it.
 * Whether each extra tile is added depends on the static SelectedTile and its Parent headline,
 * checked against exception headline lists. Their headlines are chosen from the current language
 * code in the app store.
 */
using TalroVia.Core.Pages.AppStore;
using TalroVia.Core.Pages.Popups;
using TalroVia.Core.Pages.Popups.PopupContent;
using TalroVia.Core.Pages.Tiles.Benefits;
using TalroVia.Core.Pages.Tiles.Comparison;
using TalroVia.Core.Shared.Constants;
using TalroVia.Core.Shared.Contracts;
using TalroVia.Core.Shared.Services;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TalroVia.Core.Pages.Tiles
{
    public class NavigationTileViewModel : TileViewModelBase, INavigationAware
    {
        public bool isChild { get; set; }
        /// <summary>
        /// The back tile inserted on navigation counts too. A page holding only that tile gives
        /// Count 1 and reports false.
        /// </summary>
        public bool ContainTiles => Tiles.Count > 1;

        private readonly IComparisonTileService _comparisonTileService;
        private readonly IBenefitTileService _benefitTileService;
        private readonly IAppStore _appStore;

        public NavigationTileViewModel(IComparisonTileService comparisonTileService, 
            IBenefitTileService benefitTileService, 
            ITileService tileService,
            IAppStore appStore)
        {
            _comparisonTileService = comparisonTileService;
            _benefitTileService = benefitTileService;
            _appStore = appStore ?? throw new ArgumentNullException(nameof(appStore));
            // Sets the inherited field that FetchTilesIfDontExist needs to load child tiles.
            _tileService = tileService;
        }

        public override void InvokeAction()
        {
            NavigateToLinkedPage();
        }

        public void OnNavigatedFrom()
        {
            
        }

        /// <summary>
        /// IsBusy covers the whole load. The steps run in order: fetch, back tile, comparison,
        /// benefit. This order sets the positions the insert indexes rely on.
        /// </summary>
        public async void OnNavigatedTo(object parameter)
        {
            IsBusy = true;
            await FetchTilesIfDontExist();
            // The back tile goes to index 0 unless one is already present.
            InsertTileToCollectionIfNotExists<BackNavigationTileViewModel>();
            // Extra tiles are only considered when neither exists yet. Each Add method repeats its
            // own existence check as well.
            if (BenefitTileAlreadyExists() == false && ComparisonTileAlreadyExists() == false)
            {
                await AddComparisonTile();
                await AddBenefitTile();
            }
            IsBusy = false;
        }

        private async Task AddBenefitTile()
        {
            if (BenefitTileAlreadyExists() == false && PageIsSystem() && AllowBenefitTile())
            {
                var benefitsTile = await _benefitTileService.GetBenefitsForTiles(Id);
                if (_appStore.CurrentLanguage != null)
                {
                    benefitsTile.Headline = SetBenefitHeadlineBasedOnLanguage(_appStore.CurrentLanguage);
                }
                // With the back tile at 0 and the comparison at 1, the benefit tile goes to 2.
                // Without a comparison tile, it goes to 1.
                if (ComparisonTileAlreadyExists())
                    Tiles.Insert(2, benefitsTile);
                else
                    Tiles.Insert(1, benefitsTile);
            }
        }

        /// <summary>
        /// Returns false when there is no selected tile or it has no parent. If this page's
        /// headline equals the parent's headline, the children exception list applies; otherwise
        /// the general list applies. A headline on the list that applies blocks the tile.
        /// </summary>
        private bool AllowBenefitTile()
        {
            if (SelectedTile != null && SelectedTile.Parent != null) {
                if (SelectedTile.Parent.Headline == Headline) {
                    if (BenefitExceptionHeadlines.ChildrenExceptionHeadlinesForBenefits.Contains(Headline))
                    {
                        return false;
                    }
                } else if (BenefitExceptionHeadlines.ExceptionHeadlinesForBenefits.Contains(Headline))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        private string SetBenefitHeadlineBasedOnLanguage(Language currentLanguage)
        {
            // Returns English for "en" and French for "fr". Any other code gets the third text.
            if (currentLanguage.LanguageCode == "en")
            {
                return "System advantages";
            }
            else if (currentLanguage.LanguageCode == "fr")
            {
                return "Avantages des systèmes";
            }
            return "Systemvorteile";
        }

        private async Task AddComparisonTile()
        {
            if (!ComparisonTileAlreadyExists() && PageIsSystem() && AllowComparisonTile())
            {
                // The service gets a copy of the current tiles made by ToList, not the live
                // collection.
                var comparisonTileViewModel = 
                    await _comparisonTileService.GetComparisonTile(Tiles.ToList());

                if (_appStore.CurrentLanguage != null)
                {
                    comparisonTileViewModel.Headline = SetComparisonHeadlineBasedOnLanguage(_appStore.CurrentLanguage);
                }

                // Index 1 puts the comparison tile directly after the back tile at index 0.
                Tiles.Insert(1, comparisonTileViewModel);
            }
        }

        /// <summary>
        /// Same decision shape as AllowBenefitTile, but using the comparison exception lists.
        /// </summary>
        private bool AllowComparisonTile()
        {
            if (SelectedTile != null && SelectedTile.Parent != null) {
                if (SelectedTile.Parent.Headline == Headline)
                {
                    if (ComparisonExceptionHeadlines.ChildrenExceptionHeadlinesForComparison.Contains(Headline))
                    {
                        return false;
                    }
                }
                else if (ComparisonExceptionHeadlines.ExceptionHeadlinesForComparison.Contains(Headline))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        private string SetComparisonHeadlineBasedOnLanguage(Language currentLanguage)
        {
            if (currentLanguage.LanguageCode == "en")
            {
                return "System comparison";
            }
            else if (currentLanguage.LanguageCode == "fr")
            {
                return "Comparaison des systèmes";
            }
            return "Systemvergleich";
        }

        /// <summary>
        /// Only a popup tile with BenefitsContent and type Benefit counts. A web-view popup of type
        /// Benefit does not.
        /// </summary>
        private bool BenefitTileAlreadyExists()
            => Tiles.Any(o => o is PopupTileViewModel<BenefitsContent> { PopupTileType: PopupTileType.Benefit });

        private bool ComparisonTileAlreadyExists()
            => Tiles.Any(o => o is PopupTileViewModel<ComparisonContent> { PopupTileType: PopupTileType.Comparison });

        /// <summary>
        /// Compares the inherited page Type, so only tiles whose Type is Systems get comparison or
        /// benefit tiles.
        /// </summary>
        private bool PageIsSystem()
            => Type == PageType.Systems;
    }
}
