/*
 * Page record with optional background image and language. Being a record, it compares pages by
 * value across all six properties.
 */
using TalroVia.Core.Pages;

namespace TalroVia.Core.Shared.Database.Models;

public record Page
{
    public Guid Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public Guid? BackgroundImageId { get; set; }

    public Guid? LanguageId { get; set; }

    public PageType PageType { get; set; }

    public bool IsStartPage { get; set; }

}
