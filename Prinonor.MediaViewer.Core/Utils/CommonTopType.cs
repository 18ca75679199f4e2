/*
 * Lowercase top-level media type names for building Mimetype instances; Mimetype compares names
 * case-sensitively, so parsed strings must use the same casing to match.
 */
namespace Prinonor.MediaViewer.Core.Utils
{
    public static class CommonTopType
    {
        public const string Application = "application";
        public const string Audio       = "audio";
        public const string Image       = "image";
        public const string Message     = "message";
        public const string Model       = "model";
        public const string Multipart   = "multipart";
        public const string Text        = "text";
        public const string Video       = "video";
    }
}
