/*
 * Migrates a database schema in steps. It finds ISchemaMigrator types marked with
 * MigrationAttribute in a set of assemblies, orders them by target version, and runs each one from
 * the version the previous step reached. Migrate drives the process: DiscoverMigrators picks the
 * types whose target lies above the current version and at most the requested one, and
 * MigratePartition creates and runs one migrator and returns its target as the new current
 * version. A final check requires the last step to land exactly on the requested version, and
 * progress is reported before the first step and after each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Exceptions;
using Prinonor.Common.Types;

namespace Prinonor.Common.Sqlite.Schema
{
    /// <summary>
    /// Provides a way to migrate to the next schema version by running all <see cref="ISchemaMigrator"/> types
    /// that have a <see cref="MigrationAttribute"/> indicating their schema target version
    /// </summary>
    public class PartialMigrator : ISchemaMigrator
    {
        /// <summary>
        /// Both fields are set only in constructors and read by DiscoverMigrators. A null namespace
        /// filter admits every namespace.
        /// </summary>
        private readonly List<Assembly> _discoveryAssemblies;
        private readonly string _namespaceFilter;

        /// <summary>
        /// Create a new <see cref="PartialMigrator"/> searching for migrator types in a specific assembly
        /// </summary>
        /// <param name="discoveryAssembly">The assembly to look for migrator types in</param>
        /// <param name="namespaceFilter">(Optional) Include only migrator types in the specified namespace in our search.</param>
        public PartialMigrator(Assembly discoveryAssembly, string namespaceFilter = null) 
            : this(new[] { discoveryAssembly }, namespaceFilter)
        {
            SimpleContracts.RequiresNotNull(discoveryAssembly, nameof(discoveryAssembly));

            _discoveryAssemblies = new List<Assembly> { discoveryAssembly };
            _namespaceFilter = namespaceFilter;
        }

        private PartialMigrator(IEnumerable<Assembly> discoveryAssemblies, string namespaceFilter = null)
        {
            SimpleContracts.RequiresNotNull(discoveryAssemblies, nameof(discoveryAssemblies));

            _discoveryAssemblies = discoveryAssemblies.ToList();
            // Each entry is checked separately so the exception names the null position, e.g.
            // discoveryAssemblies[1].
            for (var i = 0; i < _discoveryAssemblies.Count; ++i)
            {
                if (_discoveryAssemblies[i] == null)
                {
                    throw new ArgumentNullException($"{nameof(discoveryAssemblies)}[{i}]");
                }
            }
            _namespaceFilter = namespaceFilter;
        }

        /// <summary>
        /// Migrates to the specified version, assuming <paramref name="fromVersion"/> is the schema version of the database,
        /// using the provided <see cref="SQLiteAsyncConnectionExt"/> for the migration
        /// </summary>
        /// <exception cref="MigrationException">
        /// Partial migration failed because one of the partial migrators threw an exception
        /// </exception>
        public async Task Migrate(
            SQLiteAsyncConnectionExt connection,
            ISchemaManager schemaManager,
            int fromVersion,
            uint toVersion,
            IProgress<SchemaMigrationProgressUpdate> progress = null,
            CancellationToken cancellationToken = default)
        {
            var migrators = DiscoverMigrators(fromVersion, toVersion);
            // No matching migrator is an error even when fromVersion already equals toVersion,
            // because the range then admits no target.
            if (migrators.Count <= 0)
            {
                throw new MigrationException(
                    $"Don't know how to migrate from {fromVersion} to {toVersion}: Found no partial migrators with a proper {nameof(MigrationAttribute)} implementing {nameof(ISchemaMigrator)}");
            }
            
            SchemaMigrationProgressUpdate progressUpdate = null; 
            if (progress != null)
            {
                // The total step count is the number of discovered migrators.
                progressUpdate = new SchemaMigrationProgressUpdate(migrators.Count);
                progress.Report(progressUpdate);
            }

            foreach (var migratorType in migrators)
            {
                // fromVersion is overwritten with each step's target, so the next migrator starts
                // where the previous one ended.
                fromVersion = await MigratePartition(fromVersion, connection, schemaManager, cancellationToken, migratorType).AnyContext();
                // progressUpdate is null only when progress is null, and the null-conditional call
                // then skips both CompleteStep and the report.
                progress?.Report(progressUpdate.CompleteStep());
            }

            // Example: migrating from 2 to 5 with migrators targeting 3 and 4 ends at 4 and throws
            // here. The steps to 3 and 4 have already been applied by then.
            if (fromVersion != toVersion)
            {
                throw new MigrationException(
                    $"Don't know how to migrate from {fromVersion} to {toVersion}: Found not enough partial migrators with proper {nameof(MigrationAttribute)}s implementing {nameof(ISchemaMigrator)}");
            }

            cancellationToken.ThrowIfCancellationRequested();
        }

        protected virtual async Task<int> MigratePartition(
            int currentVersion,
            SQLiteAsyncConnectionExt connection,
            ISchemaManager schemaManager,
            CancellationToken cancellationToken,
            Type migratorType)
        {
            // This check sits before any work and outside the try block, so a cancellation seen
            // here propagates as OperationCanceledException rather than MigrationException.
            cancellationToken.ThrowIfCancellationRequested();

            var to = migratorType.FindAttribute<MigrationAttribute>().TargetVersion;
            var migrator = CreateMigrator(migratorType);

            try
            {
                // The inner migrator is given this step's attribute target, not the overall
                // target, and it gets no progress reporter.
                await migrator.Migrate(connection, schemaManager, currentVersion, to, null, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any exception from the inner migrator, including a cancellation it raises, is
                // wrapped with the version pair and the migrator's type name.
                throw new MigrationException(
                    $"Unable to partially migrate from schema version {currentVersion} to {to} because the migrator of type {migratorType.FullName} throw an exception",
                    ex);
            }

            return (int) to;
        }

        protected virtual List<Type> DiscoverMigrators(int fromVersion, uint toVersion)
        {
            // The signed start version is reinterpreted as unsigned for the range test.
            var from = (uint)fromVersion;
            var migratorInterface = typeof(ISchemaMigrator).GetTypeInfo();
            // Example: migrating from 2 to 5 keeps targets 3, 4 and 5, drops 2 (not above the
            // start) and 6 (beyond the end), then sorts the kept types ascending by target.
            return _discoveryAssemblies
                .GetTypesWith<MigrationAttribute>(true, type =>
                    migratorInterface.IsAssignableFrom(type) &&
                    IsInRange(type.GetCustomAttribute<MigrationAttribute>().TargetVersion, from, toVersion) &&
                    (_namespaceFilter == null || type.Namespace == _namespaceFilter))
                .OrderBy(type => type.FindAttribute<MigrationAttribute>().TargetVersion).ToList();
        }

        private static bool IsInRange(uint current, uint lower, uint upper)
        {
            // The lower bound is exclusive and the upper bound inclusive.
            return current > lower && current <= upper;
        }

        protected virtual ISchemaMigrator CreateMigrator(Type migratorType)
        {
            // Activator.CreateInstance(Type) needs a public parameterless constructor. The method
            // is virtual so subclasses can supply instances another way.
            return (ISchemaMigrator) Activator.CreateInstance(migratorType);
        }
    }
}
