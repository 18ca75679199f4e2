using System;
using System.Collections.Generic;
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
            // The identifier is placed into the statement as is.
            return connection.ExecuteScalarAsync<T>("PRAGMA " + pragmaIdentifier, Array.Empty<object>());
        }

        public static Task SetPragma<T>(this SQLiteAsyncConnection connection, string pragmaIdentifier, T value)
        {
            return connection.ExecuteScalarAsync<T>("PRAGMA " + pragmaIdentifier + " = " + (value.ToString()), Array.Empty<object>());
        }

        public static async Task SetPragmas(this SQLiteAsyncConnection connection, IDictionary<string, string> pragmas)
        {
            foreach (var pragma in pragmas)
            {
                // Set one at a time, in the dictionary's enumeration order.
                await connection.SetPragma(pragma.Key, pragma.Value).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The name of the column the property of the mapped type is stored in.
        /// </summary>
        public static string ColumnNameFromPropertyName(this TableMapping mapping, string propertyName)
        {
            return mapping.FindColumnWithPropertyName(propertyName).Name;
        }
    }
}
