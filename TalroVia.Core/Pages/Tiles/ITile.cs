/*
 * Describes a tile in a tree. Each tile has display data, an optional language, child Tiles and a
 * Parent link, plus an action run when the tile is chosen.
 */
using TalroVia.Core.Shared.Database.Models;
using System;
using System.Collections.ObjectModel;

namespace TalroVia.Core.Pages.Tiles
{
    public interface ITile
    {
        public Guid Id { get; set; }

        public string Headline { get; set; }

        public string ImageSource { get; set; }

        public string BackgroundImageSource { get; set; }

        public Guid? LanguageId { get; set; }

        public ObservableCollection<ITile> Tiles { get; set; }

        public ITile Parent { get; set; }

        /// <summary>
        /// A static interface member has its own storage. TileViewModelBase declares a separate
        /// static SelectedTile, which the tile classes use.
        /// </summary>
        public static ITile SelectedTile { get; set; }

        public TileType TileType { get; set; }

        void InvokeAction();
    }
}
