/*
 * Builds the per-user schema manager from the app's entity types plus the user model types, using
 * a partial migrator tied to this assembly and to the namespace that holds UserSchema0003.
 */
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Schema;
using Prinonor.EntityModel.Synchronization.Services.Database;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using TalroVia.Core.Shared.Sync.Schema.UserSchema;

namespace TalroVia.Core.Shared.Services.Sync.Schema;

public class SollalorSchemaManager : AppSchemaManager
{
    /// <summary>
    /// Passed as the schema version to each user schema manager created below.
    /// </summary>
    protected uint UserSchemaVersion = 11;

    public SollalorSchemaManager(IAppEntityDefinition appEntityDefinition) : base(appEntityDefinition)
    {
    }

    protected override ISchemaManager CreateUserManager(IAppEntityDefinition appEntityDefinition)
    {
        var types = appEntityDefinition.Entities.Select(e => e.Type);
        return new SchemaManager(types.Concat(GetUserModelTypes()), null, new ISqlScript[] { },
            UserSchemaVersion)
        {
            Migrator = new PartialMigrator(typeof(SollalorSchemaManager).Assembly,
                typeof(UserSchema0003).Namespace)
        };
    }
}
