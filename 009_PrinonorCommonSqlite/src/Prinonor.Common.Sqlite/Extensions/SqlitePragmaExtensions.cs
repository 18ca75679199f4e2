using System;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using SQLite;
using SQLiteAsyncConnection = Prinonor.Common.Sqlite.Database.SQLiteAsyncConnection;

namespace Prinonor.Common.Sqlite.Extensions
{
    public static class SqlitePragmaExtensions
    {
        public static Task<T> GetPragma<T>(this SQLiteAsyncConnection connection, string pragmaIdentifier)
        {
            return connection.ExecuteScalarAsync<T>("PRAGMA " + pragmaIdentifier, Array.Empty<object>());
        }

        public static Task SetPragma<T>(this SQLiteAsyncConnection connection, string pragmaIdentifier, T value)
        {
            return connection.ExecuteScalarAsync<T>("PRAGMA " + pragmaIdentifier + " = " + (value.ToString()), Array.Empty<object>());
        }
    }
}
