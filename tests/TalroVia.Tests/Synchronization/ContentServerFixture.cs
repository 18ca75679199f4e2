/*
 * Provides the HTTP side of the synchronization tests. ContentServer starts the SollalorServer app
 * over a content folder on a loopback port and writes JSON endpoint files into that folder.
 * RecordingHttpClientProvider hands out clients whose base address is the server's URL and logs
 * each request's path and query. Tests create a server, write the rows an endpoint should serve,
 * sync through clients from the provider, and inspect Requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using Prinonor.Common.Net.Http;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using SollalorServer;

namespace TalroVia.Tests.Synchronization
{
    /// <summary>
    /// The content-server stand-in on a free loopback port, serving a content folder the test writes.
    /// </summary>
    public sealed class ContentServer : IDisposable
    {
        private readonly WebApplication _app;

        public string Folder { get; }
        public string BaseUrl { get; }

        public ContentServer(string folder = null, int pageSize = 50)
        {
            Folder = folder ?? Directory.CreateTempSubdirectory().FullName;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding port 0 lets the operating system pick a free port, which is read and then
            // released for the app to use.
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            BaseUrl = $"http://127.0.0.1:{port}/";
            _app = SollalorServer.ContentServer.Build(Folder, port, pageSize);
            // Start is waited on synchronously, so the server is listening when the constructor
            // returns.
            _app.StartAsync().GetAwaiter().GetResult();
        }

        public void Write(string endpoint, IEnumerable<object> rows)
        {
            // An endpoint such as "api/fruits" becomes api/fruits.json under Folder; missing
            // subfolders are created and an existing file is overwritten, so an endpoint's content
            // can change between syncs.
            var file = Path.Combine(Folder, endpoint + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(rows));
        }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Http clients to the content server that record each request's path and query.
    /// </summary>
    public class RecordingHttpClientProvider : HttpClientProviderService, IHttpClientProvider
    {
        private readonly string _baseUrl;

        public List<string> Requests { get; } = new List<string>();

        public RecordingHttpClientProvider(string baseUrl)
        {
            _baseUrl = baseUrl;
        }

        /// <summary>
        /// Every client shares the one Requests list, so a test sees the requests from all entities
        /// in a single log.
        /// </summary>
        protected override HttpClient CreateHttpClient() => new HttpClient(new Recorder(Requests)) {BaseAddress = new Uri(_baseUrl)};

        protected override JsonHttpClient CreateJsonHttpClient(HttpClient client) => new JsonHttpClient(client: client);

        private class Recorder : DelegatingHandler
        {
            private readonly List<string> _requests;

            public Recorder(List<string> requests) : base(new HttpClientHandler())
            {
                _requests = requests;
            }

            protected override System.Threading.Tasks.Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
            {
                // The lock guards the shared list, because several clients or requests may add to
                // it at the same time.
                lock (_requests) _requests.Add(request.RequestUri.PathAndQuery);
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
