/*
 * Horizontal placement options that popup content reports to the popup hosting it.
 */
namespace TalroVia.Core.Pages.Popups
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }
}
