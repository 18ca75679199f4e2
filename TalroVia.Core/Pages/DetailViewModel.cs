/*
 * Backs a product detail page by splitting the child tiles of a ProductTileViewModel into three
 * regions. When navigation passes such a tile, its detail data loads first and it becomes
 * TileContext. The regions are then rebuilt by index: 0–1 on the left after the back-navigation
 * tile, 2–7 on the right, and 8 onward at the bottom.
 */
using System.Collections.ObjectModel;
using DynamicData;
using TalroVia.Core.Pages.Tiles;
using ReactiveUI.Fody.Helpers;
using TalroVia.Core.Shared.Contracts;

namespace TalroVia.Core.Pages
{
    public class DetailViewModel : TileViewModelBase, INavigationAware
    {
        [Reactive] public ObservableCollection<ITile> LeftTiles { get; set; }
        [Reactive] public ObservableCollection<ITile> RightTiles { get; set; }
        [Reactive] public ObservableCollection<ITile> BottomTiles { get; set; }
        [Reactive] public ProductTileViewModel TileContext { get; set; }

        public DetailViewModel()
        {
            LeftTiles = new ObservableCollection<ITile>();
            RightTiles = new ObservableCollection<ITile>();
            BottomTiles = new ObservableCollection<ITile>();
        }

        public override void InvokeAction() { }

        public async void OnNavigatedTo(object parameter)
        {
            this.InsertTileToCollectionIfNotExists<BackNavigationTileViewModel>(0);
            
            if (parameter is ProductTileViewModel tile)
            {
                // The Build calls must follow the TileContext assignment, since
                // GetTilesBetweenIndexIfExists reads TileContext.Tiles and returns nothing while
                // it is null.
                await tile.InitializeProductDetailView();
                TileContext = tile;
                BuildLeftTiles();
                BuildRightTiles();
                BuildBottomTiles();
            }
        }

        private void BuildLeftTiles()
        {
            LeftTiles.Clear();

            BackNavigationTileViewModel? backNavigationTileViewModel =
                this.GetTileFromCollectionIfExists<BackNavigationTileViewModel>();

            if (backNavigationTileViewModel != null)
            {
                LeftTiles.Add(backNavigationTileViewModel);
            }
            
            LeftTiles.AddRange(GetTilesBetweenIndexIfExists(0, 1));
        }

        private void BuildRightTiles()
        {
            RightTiles.Clear();
            RightTiles.AddRange(GetTilesBetweenIndexIfExists(2, 7));
        }

        private void BuildBottomTiles()
        {
            BottomTiles.Clear();
            BottomTiles.AddRange(GetTilesBetweenIndexIfExists(8));
        }
        
        /// <summary>
        /// Collects TileContext.Tiles from indexFrom to indexTo inclusive and skips positions past
        /// the end; a negative indexTo means the last index. With 5 tiles, (2, 7) yields indices
        /// 2–4, while (8) yields nothing because indexTo becomes 4 and the loop never runs.
        /// </summary>
        List<ITile> GetTilesBetweenIndexIfExists(int indexFrom, int indexTo = -1)
        {
            List<ITile> returnValue = new List<ITile>();

            if (TileContext == null)
            {
                return returnValue;
            }

            if (indexTo < 0)
            {
                indexTo = TileContext.Tiles.Count - 1;
            }

            for (int i = indexFrom; i <= indexTo; i++)
            {
                if (TileContext.Tiles.Count > i)
                {
                    returnValue.Add(TileContext.Tiles[i]);
                }
            }
            
            return returnValue;
        }

        public void OnNavigatedFrom()
        {
        }
    }
}
