/*
 * Builds an item's thumbnail by looking up a generator for its first attachment's blob in the
 * viewer registry and delegating generation to it.
 */
using System.Linq;
using System.Threading.Tasks;
using Prinonor.MediaViewer.Core.Extensions;
using Prinonor.MediaViewer.Core.Models;
using Prinonor.MediaViewer.Core.Services.ViewerRegistry;

namespace Prinonor.MediaViewer.Core.Services.ThumbnailProvider
{
    public class ThumbnailProvider : IThumbnailProvider
    {
        private readonly IViewerRegistry _registry;

        public ThumbnailProvider(IViewerRegistry registry)
        {
            _registry = registry;
        }

        public Task<Thumbnail> LoadThumbnail(IItem item, Size thumbnailSize)
        {
            var viewer = _registry.GetThumbnailGeneratorForAttachment(item?.Attachments?.FirstOrDefault());

            // If the registry returns no generator, the result is a completed task holding null; a
            // missing item or attachment is looked up as a null blob.
            return viewer != null ? viewer.GenerateThumbnail(item?.Attachments?.FirstOrDefault()?.Blob, thumbnailSize) : Task.FromResult((Thumbnail)null);
        }
    }
}
