/*
 * Tests the SQLite entity layer, each test on a fresh temporary database. Setup creates the item
 * table, adds a SqliteEntityRepository to a SqliteEntityManager and returns the manager with the
 * repository it hands back. The tests then run insert, query, aggregate, update and delete through
 * that repository, roll back a failing transaction, and use the batched streaming insert and
 * delete helpers.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Utils.Batch;
using Prinonor.EntityModel.Sqlite;
using Prinonor.EntityModel.Sqlite.Transactional;
using SQLite;
using Xunit;

namespace TalroVia.Tests.Sqlite
{
    public class EntityRepositoryTests
    {
        /// <summary>
        /// The tests set each Guid Id themselves before inserting.
        /// </summary>
        [Table("item")]
        public class Item
        {
            [PrimaryKey]
            public Guid Id { get; set; }
            public string Name { get; set; }
            public int Rank { get; set; }
        }

        private static async Task<(SqliteEntityManager, Prinonor.EntityModel.Generics.IEntityRepository<Item>)> Setup()
        {
            var connection = TempDatabase.Open();
            await connection.CreateTableAsync<Item>();
            var manager = new SqliteEntityManager(connection);
            manager.AddRepository(new SqliteEntityRepository<Item>(connection));
            return (manager, manager.RepositoryFor<Item>());
        }

        [Fact]
        public async Task InsertsQueriesUpdatesAndDeletesThroughTheEntityManager()
        {
            var (_, repository) = await Setup();
            var items = Enumerable.Range(1, 5).Select(i => new Item {Id = Guid.NewGuid(), Name = "item " + i, Rank = i}).ToList();

            Assert.Equal(5, (await repository.Insert(items)).Count);
            // Ranks are 1 to 5, so Rank > 2 in descending order gives 5, 4, 3, and the highest
            // rank among names starting with "item" is 5.
            var high = await repository.Query.Where(i => i.Rank > 2).OrderByDescending(i => i.Rank).Fetch();
            Assert.Equal(new[] {5, 4, 3}, high.Select(i => i.Rank));
            Assert.Equal(5, await repository.AggregateQuery.Max(i => i.Rank, i => i.Name.StartsWith("item"), CancellationToken.None));

            var first = items[0];
            first.Name = "renamed";
            Assert.True(await repository.Update(first));
            Assert.Equal("renamed", (await repository.FetchOne(i => i.Id == first.Id)).Name);

            Assert.True(await repository.Delete(items[1]));
            // Ranks 4 and 5 match, hence 2; with item 2 already deleted, items 1 and 3 remain.
            Assert.Equal(2, await repository.Delete(i => i.Rank >= 4));
            Assert.Equal(2, await repository.Count());
        }

        [Fact]
        public async Task ATransactionThatFailsIsRolledBack()
        {
            var (manager, repository) = await Setup();
            await repository.Insert(new Item {Id = Guid.NewGuid(), Name = "kept"});

            // The row inserted inside the delegate must be undone when the delegate throws, and
            // the exception must reach the caller unchanged.
            await Assert.ThrowsAsync<InvalidOperationException>(() => manager.Transactionable.RunInTransaction(async () =>
            {
                await repository.Insert(new Item {Id = Guid.NewGuid(), Name = "rolled back"});
                throw new InvalidOperationException();
            }));

            Assert.Equal(new[] {"kept"}, (await repository.Fetch(i => true)).Select(i => i.Name));
        }

        [Fact]
        public async Task StreamedInsertAndDeleteWorkInBatches()
        {
            var connection = TempDatabase.Open();
            await connection.CreateTableAsync<Item>();
            var items = Enumerable.Range(1, 10).Select(i => new Item {Id = Guid.NewGuid(), Name = "item " + i, Rank = i}).ToList();

            // Each Item has three columns, so 9 parameters allow three rows per statement; ten
            // pushes need several statements, and Flush writes what is left.
            var insert = new SqlStreamedInsert<Item>(connection, InsertType.Insert, maxParameterCount: 9);
            foreach (var item in items) await insert.Push(item);
            await insert.Flush();
            Assert.Equal(10, await connection.Table<Item>().CountAsync());

            // Seven items in batches of 3 split as 3 + 3 + 1, so the last one waits for Flush;
            // ranks 8 to 10 remain.
            var delete = new SqlStreamedDelete<Item, Guid>(connection, batchSize: 3);
            foreach (var item in items.Take(7)) await delete.Push(item);
            await delete.Flush();
            Assert.Equal(new[] {8, 9, 10}, (await connection.Table<Item>().OrderBy(i => i.Rank).ToListAsync()).Select(i => i.Rank));
        }
    }
}
