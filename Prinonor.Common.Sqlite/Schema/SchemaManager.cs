using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Linq;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;
using Prinonor.Common.Sqlite.Extensions;
using Prinonor.Common.Sqlite.Utils;
using Prinonor.Common.Sqlite.Views;
using SQLite;

namespace Prinonor.Common.Sqlite.Schema
{
    /// <summary>
    /// Default <see cref="ISchemaManager"/> allowing to build schemas from a list of types and
    /// and also using an optional <see cref="ISchemaMigrator"/> when updating.
    /// </summary>
    public class SchemaManager : ISchemaManager
    {
        /// <summary>
        /// SQLite keeps this integer in the database file header, and a newly created database
        /// reports 0.
        /// </summary>
        private const string UserVersionPragma = "user_version";

        /// <summary>
        /// A list of data model types to create tables for
        /// </summary>
        protected readonly IList<Type> ModelTypes;

        /// <summary>
        /// A list of views to create
        /// </summary>
        protected readonly IList<ISqliteView> Views;

        /// <summary>
        /// A list of custom scripts to execute during setup
        /// </summary>
        protected readonly IList<ISqlScript> CreationScripts;

        /// <summary>
        /// An (optional) <see cref="ISchemaMigrator"/> that handles update migrations
        /// This is <c>null</c> by default!!
        /// </summary>
        public ISchemaMigrator Migrator { get; set; } = null;

        /// <summary>
        /// The target schema version that is build by this <see cref="SchemaManager"/>
        /// </summary>
        public uint TargetSchemaVersion { get; set; } = 0;

        /// <summary>
        /// Model types are required. Views and scripts may be null, and the create and drop steps
        /// then skip them.
        /// </summary>
        public SchemaManager(IEnumerable<Type> modelTypes,
            IEnumerable<ISqliteView> views = null,
            IEnumerable<ISqlScript> creationScripts = null,
            uint targetSchemaVersion = 0)
        {
            SimpleContracts.RequiresNotNull(modelTypes, nameof(modelTypes));

            ModelTypes = modelTypes.AsList();
            Views = views?.AsList();
            CreationScripts = creationScripts?.AsList();
            TargetSchemaVersion = targetSchemaVersion;
        }

        /// <summary>
        /// Create the <see cref="SchemaManager"/> and discover all model types with a proper migration attribute
        /// and target schema version
        /// </summary>
        /// <param name="referenceAssembly">The assembly containing (at least some) data mdoel types with migration attributes in it</param>
        /// <param name="views">(Optional) A list of custom views to create</param>
        /// <param name="creationScripts">(Optional) a list of scripts for custom creation/deletion</param>
        public SchemaManager(Assembly referenceAssembly,
            IEnumerable<ISqliteView> views = null,
            IEnumerable<ISqlScript> creationScripts = null,
            uint targetSchemaVersion = 0)
            : this(ModelsDiscovery.Discover(referenceAssembly), views, creationScripts, targetSchemaVersion)
        {
        }

        public Task<int> GetDatabaseSchemaVersion(SQLiteAsyncConnectionExt connection)
        {
            // The version is read as int, the type Update compares against TargetSchemaVersion.
            return connection.GetPragma<int>(UserVersionPragma);
        }

        protected Task SetDatabaseSchemaVersion(SQLiteAsyncConnectionExt connection, uint version)
        {
            return connection.SetPragma(UserVersionPragma, version.ToString("d"));
        }

        public async Task Recreate(SQLiteAsyncConnectionExt connection)
        {
            // Drop comes first so Create starts without the model tables. The version is written
            // last, only after both steps succeed.
            await Drop(connection).AnyContext();
            await Create(connection).AnyContext();
            await SetDatabaseSchemaVersion(connection, TargetSchemaVersion).AnyContext();
        }

        public async Task Update(SQLiteAsyncConnectionExt connection)
        {
            var version = await GetDatabaseSchemaVersion(connection).AnyContext();
            await Update(connection, version).AnyContext();
        }

        public async Task Update(SQLiteAsyncConnectionExt connection, int currentVersion)
        {
            // A version of 0 is taken as a database never set up, so Create runs instead of a
            // migration.
            if (currentVersion == 0)
            {
                //##### build db schema for the first time
                await Create(connection).AnyContext();
            }
            else if (TargetSchemaVersion > currentVersion)
            {
                //############## migrate schema of db to newer schema version
                await Migrate(connection, currentVersion).AnyContext();

                //because in sqlite you cannot add columns/fields to a view instead you have to
                //re-create views after migration
                await DropViews(connection).AnyContext();
                await CreateViews(connection).AnyContext();
            }
            // This runs on every path, including when the stored version equals or exceeds the
            // target. A database at version 5 with a target of 3 is therefore written back as 3.
            await SetDatabaseSchemaVersion(connection, TargetSchemaVersion).AnyContext();
        }

        protected virtual Task Migrate(
            SQLiteAsyncConnectionExt connection,
            int currentVersion)
        {
            if (Migrator != null)
            {
                // This manager is passed in so the migrator can call back into Create, CreateViews
                // or DropViews. No progress reporter or cancellation token is given.
                return Migrator.Migrate(connection, this, currentVersion, TargetSchemaVersion);
            }
            else
            {
                // Thrown whenever an existing database is older than the target and no Migrator
                // has been assigned.
                throw new NotImplementedException("There is no Migrator set in this SchemaManager. Cannot Migrate!");
            }
        }

        public virtual async Task Create(SQLiteAsyncConnectionExt connection)
        {
            // Tables come first, so views and setup scripts run against a database where every
            // model table exists.
            await CreateTablesForTypes(connection).AnyContext();
            await CreateViews(connection).AnyContext();
            await SetupScripts(connection).AnyContext();
        }

        private async Task CreateTablesForTypes(SQLiteAsyncConnectionExt connection)
        {
            foreach (var type in ModelTypes)
            {
                Logger.Debug($"Creating table for type {type.FullName}...");
                try
                {
                    // Existing tables are left untouched, so Create on a partly set up database
                    // only adds the missing tables.
                    if (!connection.TableExists(type))
                    {
                        await connection.CreateTablesAsync(CreateFlags.None, type).AnyContext();
                    }
                }
                catch (Exception ex)
                {
                    throw new MigrationException("Unable to create table for type " + type.FullName, ex);
                }
            }
        }

        public async Task CreateViews(SQLiteAsyncConnectionExt connection)
        {
            if (Views == null)
            {
                return;
            }

            foreach (var view in Views)
            {
                Logger.Debug($"Creating view for type {view.GetType().FullName}...");
                try
                {
                    await view.Create(connection).AnyContext();
                }
                catch (Exception ex)
                {
                    throw new MigrationException($"Unable to create view for type {view}", ex);
                }
            }
        }

        private async Task SetupScripts(SQLiteAsyncConnectionExt connection)
        {
            if (CreationScripts == null)
            {
                return;
            }

            foreach (var script in CreationScripts)
            {
                try
                {
                    await script.Setup(connection).AnyContext();
                }
                catch (Exception ex)
                {
                    throw new MigrationException($"Unable to create view for type {script}", ex);
                }
            }
        }

        public async Task Drop(SQLiteAsyncConnectionExt connection)
        {
            await DropTablesForTypes(connection).AnyContext();
            await DropViews(connection).AnyContext();
            await TeardownScripts(connection).AnyContext();
        }

        protected async Task DropTablesForTypes(SQLiteAsyncConnectionExt connection)
        {
            // DropTableAsync is generic over the model type, which is known here only at runtime.
            // The parameterless method is therefore looked up by name on the connection's runtime
            // type and closed over each type with MakeGenericMethod.
            var method = connection.GetType().GetRuntimeMethod(nameof(connection.DropTableAsync), new Type[] { });
            if (method == null)
            {
                throw new InvalidOperationException("The " + connection.GetType().Name +
                                                    " type does not implement a DropTableAsync method");
            }

            foreach (var type in ModelTypes)
            {
                try
                {
                    // The call's result is cast to Task<int> and awaited. An exception thrown
                    // synchronously by the invoked method arrives wrapped in
                    // TargetInvocationException, which is then wrapped again below.
                    await ((Task<int>)method.MakeGenericMethod(type).Invoke(connection, Array.Empty<object>())).AnyContext();
                }
                catch (Exception ex)
                {
                    throw new MigrationException("Unable to drop table for type " + type.FullName, ex);
                }
            }
        }

        public async Task DropViews(SQLiteAsyncConnectionExt connection)
        {
            if (Views == null)
            {
                return;
            }

            foreach (var view in Views)
            {
                try
                {
                    // Views are dropped one at a time in list order, and the first failure stops
                    // the rest.
                    await view.Drop(connection).AnyContext();
                }
                catch (Exception ex)
                {
                    throw new MigrationException($"Unable to drop view for type {view}", ex);
                }
            }
        }

        private async Task TeardownScripts(SQLiteAsyncConnectionExt connection)
        {
            if (CreationScripts == null)
            {
                return;
            }

            foreach (var script in CreationScripts)
            {
                try
                {
                    // Teardown uses the same script list and order as setup.
                    await script.Teardown(connection).AnyContext();
                }
                catch (Exception ex)
                {
                    throw new MigrationException($"Unable to teardown script for type {script}", ex);
                }
            }
        }
    }
}
