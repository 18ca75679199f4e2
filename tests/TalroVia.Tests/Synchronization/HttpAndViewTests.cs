/*
 * Checks that RefreshingDelegatingHandler retries a transient send failure through its provider's
 * Polly policy. Also checks that SqlViewManager creates a view on a later Ensure after the first
 * attempt failed.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Polly;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Views;
using Prinonor.EntityModel.Synchronization.HttpTools;
using Prinonor.EntityModel.Synchronization.HttpTools.RefreshStrategies;
using Prinonor.EntityModel.Synchronization.Services.Database;
using TalroVia.Tests.App;
using TalroVia.Tests.Sqlite;
using Xunit;

namespace TalroVia.Tests.Synchronization
{
    public class HttpAndViewTests
    {
        private class FailingOnce : DelegatingHandler
        {
            public int Sends;

            public FailingOnce() : base(new HttpClientHandler())
            {
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Only the very first send throws; Interlocked keeps the count exact if sends
                // overlap.
                if (Interlocked.Increment(ref Sends) == 1) throw new HttpRequestException("transient");
                return base.SendAsync(request, cancellationToken);
            }
        }

        [Fact]
        public async Task ATransientSendFailureIsRetriedByThePolicy()
        {
            using var server = new ContentServer(SampleContent.Folder);
            // RetryAsync(1) allows one retry, so the failing first send plus the successful second
            // give two sends in total.
            var provider = new RefreshingDelegatingDataProvider(null, RefreshTokenRefreshStrategy.Default)
            {
                Policy = Policy.Handle<HttpRequestException>().RetryAsync(1)
            };
            var inner = new FailingOnce();
            var client = new HttpClient(new RefreshingDelegatingHandler(provider) {InnerHandler = inner});

            var response = await client.GetAsync(server.BaseUrl + "api/languages/sync");

            Assert.True(response.IsSuccessStatusCode);
            Assert.Equal(2, inner.Sends);
        }

        private class FruitView : SqliteBaseView
        {
            public int Attempts;

            public override string Name => "fruit_view";

            protected override Task<string> Content(SQLiteAsyncConnectionExt connection) =>
                ++Attempts == 1 ? throw new InvalidOperationException("first attempt") : Task.FromResult("select 1 as one");
        }

        [Fact]
        public async Task AViewWhoseCreationFailedIsCreatedOnTheNextEnsure()
        {
            var connection = TempDatabase.Open();
            var views = new SqlViewManager(connection);
            var view = new FruitView();

            await Assert.ThrowsAsync<InvalidOperationException>(() => views.Ensure(view));
            await views.Ensure(view);

            // Reading from the view proves it now exists and yields 1.
            Assert.Equal(1, await connection.ExecuteScalarAsync<int>("select one from fruit_view"));
        }
    }
}
