/*
 * Adapts IViewer calls to an item attachment by forwarding its Blob and Name; a null attachment
 * passes nulls along.
 */
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;
using Prinonor.MediaViewer.Core.Models;
using Prinonor.MediaViewer.Core.Services.Viewer;

namespace Prinonor.MediaViewer.Core.Extensions
{
    public static class IViewerExtensions
    {
        public static Task ShowItemAttachment(this IViewer viewer, IItemAttachment attachment)
        {
            return viewer?.ShowBlob(attachment?.Blob, attachment?.Name) ?? Task.CompletedTask;
        }

        public static Task<Thumbnail> GenerateThumbnail(this IViewer viewer, IItemAttachment attachment, Size size)
        {
            // Unlike ShowItemAttachment, this needs a non-null viewer; only the attachment may be
            // null, which sends a null blob.
            return viewer.GenerateThumbnail(attachment?.Blob, size);
        }
    }
}
