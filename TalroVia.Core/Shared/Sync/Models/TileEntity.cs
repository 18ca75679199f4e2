/*
 * A synced tile record that links a parent page id and a type id to optional child page, image,
 * file, URL, numeric api id, description and language values.
 */
using System;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Newtonsoft.Json;
using SQLite;

namespace TalroVia.Core.Shared.Sync.Models;

public class TileEntity : SyncEntity
{
    /// <summary>
    /// DisallowNull rejects an explicit null. A missing key still leaves Guid.Empty, so this id and
    /// TypeId can end up empty.
    /// </summary>
    [JsonProperty("parent_page_id", Required = Required.DisallowNull)]
    public Guid ParentPageId { get; set; }
    
    [JsonProperty("type_id", Required = Required.DisallowNull)]
    public Guid TypeId { get; set; }
    
    [JsonProperty("child_page_id")]
    public Guid? ChildPageId { get; set; }
        
    [JsonProperty("image_id")]
    public Guid? ImageId { get; set; }
    
    [JsonProperty("file_id")]
    public Guid? FileId { get; set; }
        
    [JsonProperty("url")]
    public string Url { get; set; }
        
    [JsonProperty("api_id")]
    public int? ApiId { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }
    
    [JsonProperty("language_id")]
    public Guid? LanguageId { get; set; }
    
    /// <summary>
    /// Starts as an empty string, so a missing JSON name never leaves it null.
    /// </summary>
    [JsonProperty("name", Required = Required.DisallowNull)]
    public string Name { get; set; } = string.Empty;
}
