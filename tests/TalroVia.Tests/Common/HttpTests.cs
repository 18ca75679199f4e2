/*
 * Covers three HTTP helpers against the local ContentServer serving SampleContent.Folder.
 * JsonHttpClient fetches and parses a JSON page. MonitoringHttpClientHandler, with traffic logging
 * switched on, must still return a binary body byte for byte. The WithAsyncPolicy extension runs a
 * delegate under a Polly retry policy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Polly;
using Prinonor.Common.HttpTools;
using Prinonor.Common.Net.Http;
using TalroVia.Tests.App;
using TalroVia.Tests.Synchronization;
using Xunit;

namespace TalroVia.Tests.Common
{
    public class HttpTests
    {
        private const string Blob = "0989ccf3-fe90-58cd-8021-f3b9b23d8a12";

        [Fact]
        public async Task AJsonClientWithItsDefaultsGetsAndParses()
        {
            using var server = new ContentServer(SampleContent.Folder);

            var page = await new JsonHttpClient().GetParsed<Dictionary<string, object>>(server.BaseUrl + "api/languages/sync");

            // The parsed number comes back boxed as a long, so the expected value is written 2L; a
            // boxed int 2 would not be equal to it.
            Assert.Equal(2L, page["total"]);
        }

        [Fact]
        public async Task ALoggedResponseKeepsItsBinaryBody()
        {
            using var server = new ContentServer(SampleContent.Folder);
            var client = new HttpClient(new MonitoringHttpClientHandler(new HttpClientHandler()) {LogHttpTraffic = true});

            var bytes = await client.GetByteArrayAsync(server.BaseUrl + "api/blobs/raw/" + Blob);

            Assert.Equal(await File.ReadAllBytesAsync(Path.Combine(SampleContent.Folder, "blobs", Blob + ".png")), bytes);
        }

        [Fact]
        public async Task ARetryPolicyRunsTheRequestAgain()
        {
            var calls = 0;
            Func<Task<int>> request = async () =>
            {
                await Task.Yield();
                // The first two calls throw and the third returns 3; RetryAsync(2) allows two
                // retries, so the third attempt is the last one allowed and succeeds.
                if (++calls < 3) throw new HttpRequestException("transient");
                return calls;
            };

            Assert.Equal(3, await request.WithAsyncPolicy(Policy.Handle<HttpRequestException>().RetryAsync(2)));
        }
    }
}
