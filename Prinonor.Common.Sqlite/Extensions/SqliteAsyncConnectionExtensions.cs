/*
 * Static helpers for the async SQLite connection types. They run several statements in sequence,
 * query or rebuild a table for a mapped type, check for and drop tables by their mapped name, and
 * turn strings and sequences into quoted SQL literals. Every table-name lookup goes through
 * GetTableName, so TableExists, DropTableIfExists and TryRecreateTableAsync agree on the name a
 * type maps to. Escape, EscapeNullable and ValueList build on one another, and each adds a layer
 * of quoting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;
using SQLite;
using SQLiteAsyncConnection = Prinonor.Common.Sqlite.Database.SQLiteAsyncConnection;

namespace Prinonor.Common.Sqlite.Extensions
{
    public static class SqliteAsyncConnectionExtensions
    {
        /// <summary>
        /// Quoting follows SQL string literal rules. A single quote inside a literal is written
        /// twice, and a missing value is written as the bare keyword NULL rather than as a quoted
        /// string.
        /// </summary>
        private const string Quote = "'";
        private const string EscapedQuote = "''";
        private const string EscapedNull = "NULL";

        public static async Task ExecuteMultipleAsync(this SQLiteAsyncConnectionExt connection,
            params string[] commands)
        {
            // Commands run one after another, and each is awaited before the next starts. The
            // first failure stops the loop, and no transaction is opened here, so commands that
            // already ran stay applied.
            foreach (var command in commands)
            {
                await connection.ExecuteAsync(command).AnyContext();
            }
        }

        public static Task<List<T>> GetAllAsync<T>(this SQLiteAsyncConnection connection,
            System.Linq.Expressions.Expression<Func<T, bool>> filter = null) where T: new()
        {
            var query = connection.Table<T>();
            // With a null filter the whole table is returned.
            if (filter != null)
            {
                query = query.Where(filter);
            }
            return query.ToListAsync();
        }

        public static async Task RecreateTableAsync<T>(this SQLiteAsyncConnection connection, bool keepData) where T : new()
        {
            List<T> oldValues = null;
            // Rows are loaded into memory before the drop because dropping the table discards
            // them. They are copied back through T's mapping, so the new table receives what that
            // mapping read.
            if (keepData)
            {
                oldValues = await connection.Table<T>().ToListAsync().ConfigureAwait(false);
            }

            await connection.DropTableAsync<T>().ConfigureAwait(false);
            await connection.CreateTableAsync<T>().ConfigureAwait(false);
            // Reinserting is skipped when the old table was empty.
            if (oldValues != null && oldValues.Count > 0)
            {
                await connection.InsertAllAsync(oldValues).ConfigureAwait(false);
            }
        }

        public static async Task TryRecreateTableAsync<T>(this SQLiteAsyncConnection connection, bool keepData) where T : new()
        {
            List<T> oldValues = null;
            // This variant works when the table doesn't exist yet, unlike RecreateTableAsync.
            // Existence is checked before reading, and the drop uses "if exists".
            if (keepData && await TableExists<T>(connection).ConfigureAwait(false))
            {
                oldValues = await connection.Table<T>().ToListAsync().ConfigureAwait(false);
            }

            await DropTableIfExists<T>(connection).ConfigureAwait(false);
            await connection.CreateTableAsync<T>().ConfigureAwait(false);
            if (oldValues != null && oldValues.Count > 0)
            {
                await connection.InsertAllAsync(oldValues).ConfigureAwait(false);
            }
        }

        public static Task DropTableIfExists<T>(this SQLiteAsyncConnection connection)
        {
            return DropTableIfExists(connection, typeof(T));
        }

        public static string GetTableName(this Type type)
        {
            var tableAttribute = type.FindAttribute<TableAttribute>();
            // A blank or whitespace name on TableAttribute falls back to the type name. For
            // example, [Table("people")] on Person gives "people", while [Table(" ")] gives
            // "Person".
            if (!string.IsNullOrWhiteSpace(tableAttribute?.Name))
            {
                return tableAttribute.Name;
            }
            return type.Name;
        }
        public static Task DropTableIfExists(this SQLiteAsyncConnection connection, Type type)
        {
            // The name is wrapped in double quotes so SQLite reads it as an identifier.
            return connection.ExecuteAsync("drop table if exists \"" + type.GetTableName() + "\"");
        }

        public static Task<bool> TableExists<T>(this SQLiteAsyncConnection connection) 
        {
            return TableExists(connection, typeof(T));
        }

        public static async Task<bool> TableExists(this SQLiteAsyncConnection connection, Type type)
        {
            // The table name is bound as a parameter. ExecuteScalarAsync yields null when
            // sqlite_master has no matching row, and that becomes false.
            return await connection.ExecuteScalarAsync<string>("SELECT name FROM sqlite_master WHERE type='table' AND name=?", type.GetTableName()).ConfigureAwait(false) != null;        
        }

        public static string Escape(this SQLiteAsyncConnection connection, string text)
        {
            SimpleContracts.RequiresNotNull(text, nameof(text));

            // Only quotes are doubled; no surrounding quotes are added, so "O'Brien" becomes
            // "O''Brien".
            return text.Replace(Quote, EscapedQuote);
        }

        public static string EscapeNullable(this SQLiteAsyncConnection connection, string text)
        {
            // Null becomes the unquoted keyword, and anything else becomes a complete literal:
            // "O'Brien" becomes 'O''Brien'.
            return text == null ? EscapedNull : Quote + connection.Escape(text) + Quote;
        }

        public static string ValueList<T>(this SQLiteAsyncConnection connection, IEnumerable<T> values)
        {
            SimpleContracts.RequiresNotNull(values, nameof(values));

            // The builder is created lazily on the first element, which also tells the loop
            // whether a comma is needed. An empty sequence leaves it null and yields an empty
            // string.
            StringBuilder builder = null;
            foreach (var value in values)
            {
                if (builder == null)
                {
                    builder = new StringBuilder();
                }
                else
                {
                    builder.Append(',');
                }
                // Each value goes through ToString, so numbers are quoted too: [1, null, "a'b"]
                // gives '1',NULL,'a''b'.
                builder.Append(connection.EscapeNullable(value?.ToString()));
            }
            return builder?.ToString() ?? string.Empty;
        }

    }
}
