/*
 * Keeps a per-user table of BlobUploadIdentity rows that refer to blobs by id.
 * CreateBlobUploadEntities looks up blobs whose sync status is "insert" and adds one row for each;
 * the other public methods list or delete rows with SQL whose table and column names come from the
 * SQLite mapping. Every method first fetches the current user's connection from the user service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.EntityModel.Synchronization.Models.Database.Blob;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Services.User;
using SQLite;

namespace Prinonor.EntityModel.Synchronization.Services.BlobServices
{
    public class BlobUploadIdentityManager : IBlobUploadIdentityManager
    {
        private readonly IUserService _userService;
        public List<BlobUploadIdentity> BlobUploadIdentities;

        public BlobUploadIdentityManager(IUserService userService)
        {
            _userService = userService;
        }

        public async Task CreateBlobUploadEntities()
        {
            // Each blob gets a new identity built from its id and is inserted one at a time
            // without a transaction, so a failing insert stops the loop and keeps the rows already
            // written.
            var blobs = await GetNewBlobsSinceLastSync();
            foreach (var blob in blobs)
            {
                var blobId = new BlobUploadIdentity(blob.Id);
                // The user connection is fetched again for every blob.
                var connection = await _userService.GetUserConnection().AnyContext();
                await connection.Connection.InsertAsync(blobId);
            }
        }

        public async Task<IList<BlobUploadIdentity>> GetBlobUploadEntities()
        {
            var userConnection = await _userService.GetUserConnection().AnyContext();
            var tableMapping = userConnection.Connection.GetMapping<BlobUploadIdentity>();
            var tableName = tableMapping.TableName;
            // The table name comes from the mapping, so the SQL follows however BlobUploadIdentity
            // is mapped; every row is returned.
            var query = $"SELECT * FROM {tableName}";
            return await userConnection.Connection.QueryAsync<BlobUploadIdentity>(query).AnyContext();
        }

        public async Task DeleteBlobUploadEntity(BlobUploadIdentity blobUploadIdentity)
        {
            var connection = await _userService.GetUserConnection().AnyContext();
            var tableMapping = connection.Connection.GetMapping<BlobUploadIdentity>();
            // The column name is resolved from the property name, and the id is bound as a
            // parameter in its hyphenated string form, matching sqlite-net's default text storage
            // of Guid values.
            var primaryKeyField = tableMapping.FindColumnWithPropertyName("Id");
            var identityId = blobUploadIdentity.Id;
            var query = $"DELETE FROM {tableMapping.TableName} WHERE {primaryKeyField.Name} = ?";
            await connection.Connection.ExecuteAsync(query, identityId.ToString()).AnyContext();
        }

        public async Task DeleteBlobUploadEntityByBlob(Models.Database.Blob.Blob blob)
        {
            var connection = await _userService.GetUserConnection().AnyContext();
            var tableMapping = connection.Connection.GetMapping<BlobUploadIdentity>();
            var blobIdField = tableMapping.FindColumnWithPropertyName("BlobId");
            // Removes every identity row that points at the blob; finding no matching row is not
            // an error.
            var query = $"DELETE FROM {tableMapping.TableName} WHERE {blobIdField.Name} = ?";
            await connection.Connection.ExecuteAsync(query, blob.Id.ToString()).AnyContext();
        }

        /// <summary>
        /// Performs the same delete as DeleteBlobUploadEntityByBlob, but takes the bare blob id.
        /// </summary>
        public async Task DeleteBlobUploadEntityByBlobId(Guid blobId)
        {
            var connection = await _userService.GetUserConnection().AnyContext();
            var tableMapping = connection.Connection.GetMapping<BlobUploadIdentity>();
            var blobIdField = tableMapping.FindColumnWithPropertyName("BlobId");
            var query = $"DELETE FROM {tableMapping.TableName} WHERE {blobIdField.Name} = ?";
            await connection.Connection.ExecuteAsync(query, blobId.ToString()).AnyContext();
        }

        public async Task DeleteBlobUploadEntities()
        {
            var connection = await _userService.GetUserConnection().AnyContext();
            var tableMapping = connection.Connection.GetMapping<BlobUploadIdentity>();
            // Empties the table for the current user.
            var query = $"DELETE FROM {tableMapping.TableName}";
            await connection.Connection.ExecuteAsync(query).AnyContext();
        }

        private async Task<IList<Models.Database.Blob.Blob>> GetNewBlobsSinceLastSync()
        {
            var lastSync = await _userService.GetLastSuccessfulSyncDate().AnyContext();
            
            var connection = await _userService.GetUserConnection().AnyContext();
            var repo = connection.SyncStateEntityManager.RepositoryFor<Models.Database.Blob.Blob>();
            // Selection rests only on SyncStatus being exactly "insert".
            var query = repo.Query()
                .Where(it => it.SyncStatus == "insert");

            return await query.Fetch().AnyContext();
        }
    }
}
