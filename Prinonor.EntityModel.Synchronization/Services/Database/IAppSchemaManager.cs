/*
 * Exposes two SQLite schema managers, one named main and one named user.
 */
using Prinonor.Common.Sqlite;

namespace Prinonor.EntityModel.Synchronization.Services.Database
{
    public interface IAppSchemaManager
    {
        ISchemaManager MainManager { get; }
        ISchemaManager UserManager { get; }
    }
}
