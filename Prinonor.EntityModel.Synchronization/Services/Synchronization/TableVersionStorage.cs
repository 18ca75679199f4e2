/*
 * Stores the current maximum version of each entity type in the SQLite table mapped for
 * VersionStorageModel, one row per type id from VersionStorageModel.GetTypeId. Both queries are
 * built once from the mapping's table name, and each call binds the type id as a parameter.
 */
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.ContentModel;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Prinonor.EntityModel.Synchronization.Services.Entity;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization
{
    public class TableVersionStorage : IVersionStorage
    {
        private readonly SQLiteAsyncConnectionExt _connection;
        private readonly string _selectQuery;
        private readonly string _insertQuery;

        public TableVersionStorage(SQLiteAsyncConnectionExt connection)
        {
            _connection = connection;
            var mapping = _connection.GetMapping<VersionStorageModel>();
            _selectQuery = $"select Version from {mapping.TableName} where TypeName = ?";
            // The unnamed values list depends on the table's column order being type name, then
            // version. REPLACE lets SQLite swap out an existing row when a unique key conflicts.
            _insertQuery = $"replace into {mapping.TableName} values (?,?)";
        }

        public Task<Version> GetCurrentMaxVersion<T, Version>(CancellationToken cancellationToken)
            where T : class, IVersioned<Version>
            where Version : System.IComparable<Version>
        {
            return _connection.ExecuteScalarAsync<Version>(_selectQuery, GetTypeName<T>());
        }

        public Task SetCurrentMaxVersion<T, Version>(Version version, CancellationToken cancellationToken)
            where T : class, IVersioned<Version>
            where Version : System.IComparable<Version>
        {
            return _connection.ExecuteAsync(_insertQuery, GetTypeName<T>(), version);
        }

        /// <summary>
        /// Each generic type maps to the id stored in the TypeName column, so reads and writes for
        /// the same type meet on one row.
        /// </summary>
        private static string GetTypeName<T>() => VersionStorageModel.GetTypeId(typeof(T));
    }
}
