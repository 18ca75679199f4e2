/*
 * Runs incoming synchronization end to end against the local ContentServer and a temporary SQLite
 * database. Definition registers the fruit and colour endpoints. Sync builds a
 * SynchronizationContext with table-based version storage and runs one incoming pass over all
 * entities. The tests check pulled rows, paging, follow-up requests based on versions, deletions,
 * and how errors from a handler or an endpoint are reported.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.EntityModel.Synchronization;
using Prinonor.EntityModel.Synchronization.Implementations.TaskFunction;
using Prinonor.EntityModel.Synchronization.Models.Database;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Entity;
using Prinonor.EntityModel.Synchronization.Services.Synchronization;
using SQLite;
using TalroVia.Tests.Sqlite;
using Xunit;

namespace TalroVia.Tests.Synchronization
{
    public class PullSyncTests
    {
        [Table("fruit")]
        public class Fruit : SyncEntity
        {
            public string Name { get; set; }
        }

        [Table("colour")]
        public class Colour : SyncEntity
        {
            public string Name { get; set; }
        }

        private class Definition : BaseAppEntityDefinition
        {
            public Definition(IHttpClientProvider clientProvider) : base(clientProvider)
            {
            }

            public override void SetupEntities()
            {
                Add<Fruit>(_httpClient, "api/fruits");
                // The two paths differ in a leading slash, and the first test pulls both, so each
                // form has to reach the server.
                Add<Colour>(_httpClient, "/api/colours");
            }
        }

        /// <summary>
        /// Builds a server row as an anonymous object whose property names become its JSON fields;
        /// setting deleted_at marks the row as deleted.
        /// </summary>
        private static object Row(Guid id, long version, string name, DateTime? deletedAt = null) => new
        {
            Id = id, version, name, created_at = DateTime.UtcNow, updated_at = DateTime.UtcNow, deleted_at = deletedAt
        };

        private static async Task<SynchronizationParameter> Sync(SQLiteAsyncConnectionExt connection, Definition definition)
        {
            // Versions go through TableVersionStorage on the same connection, so a second Sync on
            // that connection sees what the first one stored.
            var context = new SynchronizationContext<Guid, long>(new TableVersionStorage(connection), definition.CreateEntityManager(connection),
                definition.RemoteAdapterRegistry, SynchronizationConstants.StatusConstraintsCollection, null);
            var parameter = new SynchronizationParameter(SynchronizationDirection.Incoming,
                definition.Entities.Select(e => e.GetSyncStepBuilder(connection, null, false)).ToList());
            return await new SyncBuilder<Guid, long>().Build(context).Run(parameter);
        }

        private static async Task<SQLiteAsyncConnectionExt> Database()
        {
            var connection = TempDatabase.Open();
            await connection.CreateTablesAsync(CreateFlags.None, typeof(VersionStorageModel), typeof(Fruit), typeof(Colour));
            return connection;
        }

        [Fact]
        public async Task PullsRowsThenOnlyNewerVersionsWithUpdatesAndDeletions()
        {
            // A page size of 2 splits the three fruits over two pages, so a page 2 request must
            // appear.
            using var server = new ContentServer(pageSize: 2);
            var apple = Guid.NewGuid();
            var pear = Guid.NewGuid();
            var plum = Guid.NewGuid();
            server.Write("api/fruits", new[] {Row(apple, 1, "apple"), Row(pear, 2, "pear"), Row(plum, 3, "plum")});
            server.Write("api/colours", new[] {Row(Guid.NewGuid(), 1, "red")});
            var clients = new RecordingHttpClientProvider(server.BaseUrl);
            var definition = new Definition(clients);
            definition.SetupEntities();
            var connection = await Database();

            var first = await Sync(connection, definition);

            Assert.Empty(first.Exceptions);
            Assert.Equal(new[] {"apple", "pear", "plum"}, (await connection.Table<Fruit>().OrderBy(f => f.Name).ToListAsync()).Select(f => f.Name));
            Assert.Equal("red", (await connection.Table<Colour>().FirstAsync()).Name);
            Assert.Contains(clients.Requests, r => r.Contains("page=2"));

            // Second round: apple keeps version 1, pear moves to 4 with a new name, and plum moves
            // to 5 with a deletion time.
            server.Write("api/fruits", new[]
            {
                Row(apple, 1, "apple"), Row(pear, 4, "green pear"), Row(plum, 5, "plum", DateTime.UtcNow)
            });
            clients.Requests.Clear();

            var second = await Sync(connection, definition);

            Assert.Empty(second.Exceptions);
            // The highest version pulled before was 3, so only newer rows are asked for; the
            // result keeps apple, renames pear and drops plum.
            Assert.Contains("/api/fruits/sync?version=3", clients.Requests);
            var fruits = await connection.Table<Fruit>().OrderBy(f => f.Name).ToListAsync();
            Assert.Equal(new[] {"apple", "green pear"}, fruits.Select(f => f.Name));
        }

        private class FailingHandler : IEntityFetchedHandler<Fruit, Guid, long>
        {
            public void UpdateCount(int current, int total)
            {
            }

            /// <summary>
            /// Both callbacks throw, so whichever one the adapter calls fails on the first page.
            /// </summary>
            public Task EntityFetched(Fruit newEntity, System.Threading.CancellationToken cancellationToken) => throw new FormatException();

            public Task EntitiesFetched(System.Collections.Generic.IEnumerable<Fruit> newEntities, System.Threading.CancellationToken cancellationToken) =>
                throw new FormatException();
        }

        [Fact]
        public async Task AHandlerFailingOnAPageEndsTheFetchWithItsErrorWhileMorePagesFollow()
        {
            // Page size 1 over six rows leaves more pages after the failing one; the fetch must
            // still end with the FormatException, and the timeout catches a hang.
            using var server = new ContentServer(pageSize: 1);
            server.Write("api/fruits", Enumerable.Range(1, 6).Select(i => Row(Guid.NewGuid(), i, "fruit " + i)));
            var adapter = new RemoteAdapter<Fruit, Guid>(
                new Prinonor.Common.Net.Http.JsonHttpClient(client: new System.Net.Http.HttpClient {BaseAddress = new Uri(server.BaseUrl)}), "api/fruits");

            await Assert.ThrowsAsync<FormatException>(() =>
                adapter.FetchAllEntities(new FailingHandler(), default).WaitAsync(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public async Task AnEndpointAnsweringWithAnErrorIsRecordedInTheSyncParameter()
        {
            using var server = new ContentServer();
            // Only colours are written, so the fruit endpoint has no file and answers with an
            // error; that error goes into Exceptions while the colour still syncs.
            server.Write("api/colours", new[] {Row(Guid.NewGuid(), 1, "red")});
            var definition = new Definition(new RecordingHttpClientProvider(server.BaseUrl));
            definition.SetupEntities();
            var connection = await Database();

            var result = await Sync(connection, definition);

            Assert.NotEmpty(result.Exceptions);
            Assert.Equal("red", (await connection.Table<Colour>().FirstAsync()).Name);
        }
    }
}
