/*
 * Opens a connection on a new file in its own temporary folder, so each call yields an empty
 * database; true stores DateTime values as ticks.
 */
using System.IO;
using Prinonor.Common.Sqlite.Database;
using SQLite;

namespace TalroVia.Tests.Sqlite
{
    internal static class TempDatabase
    {
        public static SQLiteAsyncConnectionExt Open()
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "test.db");
            return new SQLiteAsyncConnectionExt(new SQLiteConnectionWithLock(new SQLiteConnectionString(path, true, null)));
        }
    }
}
