/*
 * Contract producing a thumbnail for an item; the requested size defaults to null.
 */
using System.Threading.Tasks;
using Prinonor.MediaViewer.Core.Models;

namespace Prinonor.MediaViewer.Core.Services.ThumbnailProvider
{
    public interface IThumbnailProvider
    {
        Task<Thumbnail> LoadThumbnail(IItem item, Size thumbnailSize = null);
    }
}
