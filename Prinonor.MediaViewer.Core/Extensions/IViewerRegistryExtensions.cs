/*
 * Finds a viewer or thumbnail generator for an item attachment by handing its Blob to the
 * registry; a null attachment is looked up as a null blob.
 */
using Prinonor.BlobStorage.Models;
using Prinonor.MediaViewer.Core.Models;
using Prinonor.MediaViewer.Core.Services.Viewer;
using Prinonor.MediaViewer.Core.Services.ViewerRegistry;

namespace Prinonor.MediaViewer.Core.Extensions
{
    public static class IViewerRegistryExtensions
    {
        public static IViewer GetViewerForAttachment(this IViewerRegistry registry, IItemAttachment attachment)
        {
            return registry.GetViewerForBlob(attachment?.Blob);
        }

        public static IViewer GetThumbnailGeneratorForAttachment(this IViewerRegistry registry,
                                                                 IItemAttachment attachment)
        {
            // The registry must be non-null, since it is dereferenced directly.
            return registry.GetThumbnailGeneratorForBlob(attachment?.Blob);
        }
    }
}
