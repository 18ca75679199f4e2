/*
 * Generated thumbnail image bytes paired with their width and height.
 */
using Prinonor.MediaViewer.Core.Models;

namespace Prinonor.MediaViewer.Core
{
    public class Thumbnail
    {
        public byte[] Image { get; set; }
        public Size Size { get; set; }
    }
}
