namespace TalroVia.Core.Pages.Tiles.Media
{
    public static class MimeTypeConstans
    {
        public const string Mp4 = "video/mp4";
    }
}
