/*
 * Tile type lookups: returns either the full list of tile types or the one matching a given type
 * id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalroVia.Core.Shared.Database.Models;

namespace TalroVia.Core.Shared.Services;

public interface ITileTypeService
{
    Task<List<TileType>> GetTileTypes();

    Task<TileType> GetTileTypeForTile(Guid tileTypeID);
}
