/*
 * Contract selecting a viewer that can display a blob, or one that can generate its thumbnail.
 */
using System;
using Prinonor.BlobStorage.Models;
using Prinonor.MediaViewer.Core.Extensions;
using Prinonor.MediaViewer.Core.Services.Viewer;

namespace Prinonor.MediaViewer.Core.Services.ViewerRegistry
{
    public interface IViewerRegistry
    {
        IViewer GetViewerForBlob(IBlob<Guid> blob);

        IViewer GetThumbnailGeneratorForBlob(IBlob<Guid> blob);
    }
}
