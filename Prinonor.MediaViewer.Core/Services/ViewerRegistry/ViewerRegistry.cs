/*
 * Keeps viewers in registration order and picks the first whose capability flag and
 * CanShowMimeType accept a blob's mimetype, falling back to FallbackViewer when none does.
 */
using System;
using System.Collections.Generic;
using Prinonor.BlobStorage.Models;
using Prinonor.MediaViewer.Core.Models;
using Prinonor.MediaViewer.Core.Services.Viewer;

namespace Prinonor.MediaViewer.Core.Services.ViewerRegistry
{
    public class ViewerRegistry : IViewerRegistry
    {
        private readonly List<IViewer> _viewers = new List<IViewer>();

        public void Register(IViewer viewer)
        {
            _viewers.Add(viewer);
        }

        public IViewer FallbackViewer { get; set; }

        public IViewer GetViewerForBlob(IBlob<Guid> blob)
        {
            // Earlier registrations win ties; a null blob asks each viewer about a null mimetype,
            // and a null FallbackViewer makes the result null.
            return _viewers.Find(v => v.CanShowBlob && v.CanShowMimeType(blob?.Mimetype)) ??
                   FallbackViewer;
        }

        public IViewer GetThumbnailGeneratorForBlob(IBlob<Guid> blob)
        {
            return _viewers.Find(v => v.CanGenerateThumbnail && v.CanShowMimeType(blob?.Mimetype)) ??
                   FallbackViewer;
        }
    }
}
