/*
 * Kinds a tile can have, numbered 0 to 17, where zero marks a tile whose kind was not declared.
 * Each value is set explicitly, so a member keeps its number even if members are reordered.
 */
using SQLite;

namespace TalroVia.Core.Shared.Database.Models
{
    public enum TileTypeEnum
    {
        NotDeclareded = 0,
        Page = 1,
        ReferencePage = 2,
        System = 3,
        File = 4,
        Benefits = 5,
        Details = 6,
        SampleCorner = 7,
        Popup = 8,
        SidePanel = 9,
        Url = 10,
        About = 11,
        Reference = 12,
        PanelPage = 13,
        ProductLink = 14,
        CategoryLink = 15,
        PageLink = 16,
        Gallery = 17
    }
}
