/*
 * Tile record placed on a parent page, whose link Ids, Url and ApiId are optional. Being a record,
 * it compares tiles by value across every property.
 */
namespace TalroVia.Core.Shared.Database.Models;

public record Tile
{
    public Guid Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public Guid ParentPageId { get; set; }

    /// <summary>
    /// TileType is itself a record, so tile equality compares its fields rather than its reference.
    /// </summary>
    public TileType TileType { get; set; }

    public Guid? ChildPageId { get; set; }

    public Guid? ImageId { get; set; }

    public Guid? FileId { get; set; }

    public string? Url { get; set; }

    public int? ApiId { get; set; }

    public string? Description { get; set; }
}
