/*
 * Record pairing an enum value with a name and an optional Id.
 */
namespace TalroVia.Core.Shared.Database.Models;

public record TileType
{
    public TileTypeEnum type { get; set; }

    public string Name { get; set; }

    public Guid? Id { get; set; }
}
