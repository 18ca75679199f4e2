/*
 * Builds the SQLite schema managers for two databases: a main database that holds only ActiveUser,
 * and a per-user database that holds every entity type registered in the entity definition plus
 * fixed bookkeeping tables. Each manager gets a PartialMigrator that searches this assembly for
 * migration steps, limited to the namespace of one marker type, so main and user migrations stay
 * apart. Both properties build a new manager on every read, so version fields changed by a
 * subclass apply to managers created afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Schema;
using Prinonor.Common.Sqlite.Views;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Prinonor.EntityModel.Synchronization.Models.Database.User;
using Prinonor.EntityModel.Synchronization.Models.Synchronization;
using Prinonor.EntityModel.Synchronization.Services.Database.AppSchema;
using Prinonor.EntityModel.Synchronization.Services.Database.UserSchema;
using Prinonor.EntityModel.Synchronization.Services.Entity;

namespace Prinonor.EntityModel.Synchronization.Services.Database
{
    public abstract class AppSchemaManager : IAppSchemaManager
    {
        protected readonly IAppEntityDefinition _appEntityDefinition;

        /// <summary>
        /// Expression-bodied, so every access constructs a new SchemaManager and migrator rather
        /// than returning a cached one.
        /// </summary>
        public ISchemaManager MainManager => CreateMainManager();

        public ISchemaManager UserManager => CreateUserManager(_appEntityDefinition);

        /// <summary>
        /// Used as the constructor version for both managers; for the main database it is also set
        /// as TargetSchemaVersion.
        /// </summary>
        protected uint MainSchemaVersion = 2;
        protected uint UserSchemaVersion = 2;

        public AppSchemaManager(IAppEntityDefinition appEntityDefinition)
        {
            _appEntityDefinition = appEntityDefinition;
        }

        private ISchemaManager CreateMainManager()
        {
            var modelTypes = GetMainModelTypes();
            // Only migration types in the namespace of AppSchema0002 are considered, keeping
            // user-database steps out of the main database.
            var migrator = new PartialMigrator(typeof(AppSchemaManager).Assembly, typeof(AppSchema0002).Namespace);
            return new SchemaManager(modelTypes, null, null, MainSchemaVersion)
            {
                TargetSchemaVersion = MainSchemaVersion,
                Migrator = migrator
            };
        }

        private static IEnumerable<Type> GetMainModelTypes()
        {
            return new List<Type>()
            {
                typeof(ActiveUser)
            };
        }

        protected virtual ISchemaManager CreateUserManager(IAppEntityDefinition appEntityDefinition)
        {
            // Registered entity types come first, then the bookkeeping types; the sequence is lazy
            // and not de-duplicated.
            var modelTypes = appEntityDefinition.Entities.Select(e => e.Type).Concat(GetUserModelTypes());
            // Migrations come from the namespace of UserSchema0001 in this assembly.
            var migrator = new PartialMigrator(typeof(AppSchemaManager).Assembly, typeof(UserSchema0001).Namespace);
            return new SchemaManager(modelTypes, null, null, UserSchemaVersion)
            {
                Migrator = migrator
            };
        }

        protected virtual IEnumerable<Type> GetUserModelTypes()
        {
            return new List<Type>()
            {
                typeof(LastSuccessfulSyncDate),
                typeof(LastRepairSync),
                typeof(Models.Database.VersionStorageModel),
                typeof(Models.Database.User.User),
                typeof(UserRole),
                typeof(UserLog),
                typeof(Models.Database.Blob.BlobUploadIdentity)
            };
        }
    }
}
