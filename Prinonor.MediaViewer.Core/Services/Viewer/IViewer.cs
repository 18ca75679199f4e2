/*
 * Pluggable viewer contract: the registry filters viewers by CanShowMimeType together with
 * CanShowBlob or CanGenerateThumbnail, and callers then use ShowBlob or GenerateThumbnail.
 */
using System;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;
using Prinonor.MediaViewer.Core.Models;

namespace Prinonor.MediaViewer.Core.Services.Viewer
{
    public interface IViewer
    {
        bool CanShowMimeType(string mime);

        bool CanShowBlob { get; }

        Task ShowBlob(IBlob<Guid> blob, string name);

        bool CanGenerateThumbnail { get; }

        Task<Thumbnail> GenerateThumbnail(IBlob<Guid> blob, Size size);
    }
}
