namespace Prinonor.Common.Sqlite.Database
{
    /// <summary>
    /// Gives the database connections by their label.
    /// </summary>
    public interface IDatabaseProvider
    {
        SQLiteAsyncConnectionExt MainConnection { get; }

        /// <summary>
        /// Looks up a connection by its label, as opposed to MainConnection.
        /// </summary>
        SQLiteAsyncConnectionExt GetConnectionByLabel(string connectionLabel);
    }
}
