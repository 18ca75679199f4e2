/*
 * Turns tile records into an observable collection of tile view models placed under a parent, with
 * the tile service passed in on each call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TalroVia.Core.Pages.Tiles;
using TalroVia.Core.Shared.Database.Models;

namespace TalroVia.Core.Shared.Services.Pages.Tiles;

public interface ITileViewModelCreatorService
{
    Task<ObservableCollection<ITile>> ConvertTilesToViewModel(List<Tile> tiles, TileViewModelBase parent, ITileService tileService);
}
