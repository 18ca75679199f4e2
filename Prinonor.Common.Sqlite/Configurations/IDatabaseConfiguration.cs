namespace Prinonor.Common.Sqlite.Configurations
{
    /// <summary>
    /// Where the database files lie and how they are named.
    /// </summary>
    public interface IDatabaseConfiguration
    {
        string DatabaseBasePath { get; }

        /// <summary>
        /// File name of the database behind the given connection label.
        /// </summary>
        string DatabaseFilename(string connectionLabel);
    }
}
