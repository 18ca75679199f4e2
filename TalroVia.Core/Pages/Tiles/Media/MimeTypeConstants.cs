/*
 * MIME type strings for identifying media, here only MP4 video.
 */
namespace TalroVia.Core.Pages.Tiles.Media
{
    public static class MimeTypeConstants
    {
        public const string Mp4 = "video/mp4";
    }
}
