/*
 * Media item with Guid key, name, favorite flag, creation time, optional thumbnail Id and
 * attachments; ThumbnailProvider reads only the first attachment.
 */
using System;
using System.Collections.Generic;

namespace Prinonor.MediaViewer.Core.Models
{
    public interface IItem
    {
        Guid Id { get; set; }

        Guid? ThumbnailId { get; set; }

        string Name { get; set; }

        bool Favorite { get; set; }

        DateTimeOffset CreationDate { get; set; }

        List<IItemAttachment> Attachments { get; set; }
    }
}
