/*
 * A single check that reports whether the database already exists.
 */
using Prinonor.EntityModel.Sqlite;

namespace TalroVia.Core.Shared.Database;

public interface ISollalorDatabaseValidatorService
{
    bool DoesDatabaseExist();
}
