/*
 * Tile lookups: loads a page's tiles as view models under a parent, finds tiles by language, API
 * id and tile kind, or fetches one tile by its id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Database.Models;

namespace TalroVia.Core.Shared.Services;

public interface ITileService
{
    Task<ObservableCollection<ITile>> GetTilesForPage(Guid pageId, TileViewModelBase parent);

    /// <summary>
    /// Returns a list, so more than one tile can match.
    /// </summary>
    Task<List<Tile>> GetTileFromLangIdAndApiIdAndTileType(Guid languageId, int apiId, TileTypeEnum tileTypeEnum);

    Task<Tile> GetTileFromId(Guid tileId);
}
