namespace Prinonor.BlobStorage.Models
{
    /// <summary>
    /// Represents a blob.
    /// </summary>
    public interface IBlob<TKey>
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        TKey Id { get; set; }

        /// <summary>
        /// Gets or sets the checksum.
        /// </summary>
        string Checksum { get; set; }

        /// <summary>
        /// Gets or sets the mimetype.
        /// </summary>
        string Mimetype { get; set; }
    }
}
