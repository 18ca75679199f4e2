/*
 * Counterpart of DatabaseAware built on a connection service instead of a provider; null is
 * rejected in the constructor, and both main connections are resolved through the service each
 * time they are read.
 */
using System;
using Prinonor.Common.Sqlite.Database;
using SQLite;

namespace Prinonor.Common.Sqlite.Services
{
	[Obsolete("Use DatabaseAware instead")]
	public abstract class DatabaseAwareService
	{
		public IDatabaseConnectionService ConnectionService { get; private set; }
		public Prinonor.Common.Sqlite.Database.SQLiteAsyncConnection MainConnection => ConnectionService.MainConnection;
		public SQLiteConnection SynchronousMainConnection => ConnectionService.MainConnection.SynchronousConnection;

		public DatabaseAwareService(IDatabaseConnectionService connectionService)
		{
			SimpleContracts.RequiresNotNull(connectionService, nameof(connectionService));
			ConnectionService = connectionService;
		}
	}
}
