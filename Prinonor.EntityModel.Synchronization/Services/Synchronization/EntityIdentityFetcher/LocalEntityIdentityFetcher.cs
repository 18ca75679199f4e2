/*
 * Reads the Id and Version of every row in the local SQLite table mapped to a synchronizable type.
 * These rows are the local side for comparing identities during synchronization. The table and
 * column names come from the connection's mapping, and the columns are aliased so each row binds
 * to an EntityIdentity.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.EntityModel.Synchronization.Implementations.IdentityGuided;

namespace Prinonor.EntityModel.Synchronization.Services.Synchronization.EntityIdentityFetcher
{
    public class LocalEntityIdentityFetcher<Key, Version> :
        IEntityIdentityFetcher<Key, Version>
        where Key : IComparable, IComparable<Key>, IEquatable<Key>
        where Version : IComparable, IComparable<Version>, IEquatable<Version>
    {
        private readonly SQLiteAsyncConnectionExt _connection;

        public LocalEntityIdentityFetcher(SQLiteAsyncConnectionExt userConnection)
        {
            _connection = userConnection ?? throw new ArgumentNullException(nameof(userConnection));
        }
        
        public async Task<IList<EntityIdentity<Key, Version>>> FetchAllEntityIdentities(Type synchronizableType, IProgress<ISteppedProgressUpdate> progressReporter, CancellationToken cancellationToken)
        {
            // The mapping is resolved per call from the type. Column names are looked up from
            // property names, so a column stored under another name than its property is still
            // found.
            var mapping = _connection.GetMapping(synchronizableType);
            var targetTable = mapping.TableName;
            var idColumnName = mapping.ColumnNameFromPropertyName(nameof(IEntityKey.Id));
            var versionColumnName = mapping.ColumnNameFromPropertyName(nameof(IEntityKey.Version));
            // The aliases Id and Version let the query result bind to EntityIdentity's properties
            // whatever the real column names are.
            var sql = $@"
SELECT 
	{idColumnName} as Id,
	{versionColumnName} as Version
FROM {targetTable}";
            // The whole table is read in one query without paging, so the result holds one
            // identity per row.
            return await _connection.QueryAsync<EntityIdentity<Key, Version>>(sql).AnyContext();
        }
    }
}
