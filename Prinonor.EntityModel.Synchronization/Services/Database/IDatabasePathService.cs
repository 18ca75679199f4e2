/*
 * Sets up the main database path asynchronously, yielding its configuration, and returns the
 * database path as a string.
 */
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Configurations;

namespace Prinonor.EntityModel.Synchronization.Services.Database
{
    public interface IDatabasePathService
    {
        Task<IDatabaseConfiguration> SetupDatabaseMainPath();
        string GetDatabasePath();
    }
}
