/*
 * Named link from an item to a stored blob, holding both the blob's Id and the blob itself.
 */
using System;
using Prinonor.BlobStorage.Models;

namespace Prinonor.MediaViewer.Core.Models
{
    public interface IItemAttachment
    {
        Guid Id { get; set; }

        Guid ItemId { get; set; }

        Guid BlobId { get; set; }

        IBlob<Guid> Blob { get; set; }

        string Name { get; set; }
    }
}
