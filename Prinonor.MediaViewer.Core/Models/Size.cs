/*
 * Mutable width and height pair for requested and generated thumbnail dimensions.
 */
namespace Prinonor.MediaViewer.Core.Models
{
    public class Size
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
