/*
 * Creates SQLite views on one connection when requested and keeps each creation task, keyed by
 * view, so repeated requests get the stored task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Views;

namespace Prinonor.EntityModel.Synchronization.Services.Database
{
    public class SqlViewManager
    {
        private readonly SQLiteAsyncConnectionExt _connection;
        private readonly IDictionary<ISqliteView, Task> _createdViews = new Dictionary<ISqliteView, Task>();

        public SqlViewManager(SQLiteAsyncConnectionExt connection)
        {
            _connection = connection;
        }

        public Task Ensure(ISqliteView view)
        {
            // Holding the lock across the lookup and the store ensures two threads can't both
            // start creating the same view; view keys match by the view type's own equality.
            lock (_createdViews)
            {
                // a creation still running is awaited by every caller, a failed one is tried again
                if (!_createdViews.TryGetValue(view, out var creation) || creation.IsFaulted || creation.IsCanceled)
                    _createdViews[view] = creation = view.Create(_connection);
                return creation;
            }
        }
    }
}
