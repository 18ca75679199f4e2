/*
 * Named category keyed by Guid, with an optional nullable ParentId.
 */
using System;

namespace Prinonor.MediaViewer.Core.Models
{
    public interface ICategory
    {
        Guid Id { get; set; }

        Guid? ParentId { get; set; }

        string Name { get; set; }
    }
}
