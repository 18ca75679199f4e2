using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;

namespace Prinonor.Common.Sqlite.Views
{
    /// <summary>
    /// A view that is created and dropped together with a schema.
    /// </summary>
    public interface ISqliteView
    {
        /// <summary>
        /// The view's SQL identifier; Create and Drop address the view by it.
        /// </summary>
        string Name { get; }

        Task Create(SQLiteAsyncConnectionExt connection);

        Task Drop(SQLiteAsyncConnectionExt connection);
    }
}
