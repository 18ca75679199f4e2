/*
 * A synced page record with a required page type id, optional background image and language ids, a
 * start-page flag and a name. The name starts empty, and deserialization rejects an explicit JSON
 * null for it.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class PageEntity : SyncEntity
{
    [JsonProperty("bg_image_id")]
    public Guid? BackgroundImageId { get; set; }

    [JsonProperty("language_id")]
    public Guid? LanguageId { get; set; }

    [JsonProperty("page_type_id")]
    public Guid PageTypeId { get; set; }

    [JsonProperty("start_page")]
    public bool IsStartPage { get; set; }

    [JsonProperty("name", Required = Required.DisallowNull)]
    public string Name { get; set; } = string.Empty;
}
