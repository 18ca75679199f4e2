using System.Collections.Generic;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Views;

namespace Prinonor.EntityModel.Synchronization.Services.Database
{
    public class SqlViewManager
    {
        private readonly SQLiteAsyncConnectionExt _connection;
        private readonly ISet<ISqliteView> _createdViews = new HashSet<ISqliteView>();

        public SqlViewManager(SQLiteAsyncConnectionExt connection)
        {
            _connection = connection;
        }

        public Task Ensure(ISqliteView view)
        {
            lock (_createdViews)
            {
                if (_createdViews.Add(view))
                    return view.Create(_connection);
            }

            return Task.CompletedTask;
        }
    }
}
