// Stand-in for the Sollalor content backend (not to be had here): an ASP.NET Core minimal API on 127.0.0.1 that serves
// the rows of a content folder the way the app's RemoteAdapter reads them.
// Content folder: {endpoint}.json holds one JSON array of rows per endpoint (e.g. api/languages.json for "api/languages");
// blobs/{id}.* holds the raw bytes of the blob with that id.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SollalorServer
{
    public static class ContentServer
    {
        private const string SyncSuffix = "/sync";
        private const string RawBlobPrefix = "api/blobs/raw/";

        public static WebApplication Build(string contentFolder, int port, int pageSize = 50)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            var app = builder.Build();
            app.MapGet("/{**path}", (string path, HttpRequest request) => Answer(contentFolder, pageSize, path ?? "", request));
            return app;
        }

        private static IResult Answer(string contentFolder, int pageSize, string path, HttpRequest request)
        {
            path = path.Trim('/');
            if (path.StartsWith(RawBlobPrefix))
            {
                var id = path.Substring(RawBlobPrefix.Length);
                var file = Directory.Exists(Path.Combine(contentFolder, "blobs"))
                    ? Directory.GetFiles(Path.Combine(contentFolder, "blobs"), id + ".*").FirstOrDefault()
                    : null;
                return file == null ? Results.NotFound() : Results.File(File.ReadAllBytes(file), "application/octet-stream");
            }

            if (path.EndsWith(SyncSuffix))
            {
                var rows = Rows(contentFolder, path.Substring(0, path.Length - SyncSuffix.Length));
                return rows == null ? Results.NotFound() : Json(Page(rows, request, pageSize));
            }

            var slash = path.LastIndexOf('/');
            var entityRows = slash < 0 ? null : Rows(contentFolder, path.Substring(0, slash));
            var row = entityRows?.OfType<JObject>().FirstOrDefault(r => string.Equals((string) Id(r), path.Substring(slash + 1), StringComparison.OrdinalIgnoreCase));
            return row == null ? Results.NotFound() : Json(row);
        }

        private static JArray Rows(string contentFolder, string endpoint)
        {
            var file = Path.Combine(contentFolder, endpoint + ".json");
            return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : null;
        }

        /// <summary>
        /// The requested page of the rows whose version is greater than ?version=N, ordered by version.
        /// </summary>
        private static JObject Page(JArray rows, HttpRequest request, int pageSize)
        {
            long.TryParse(request.Query["version"], out var version);
            if (!int.TryParse(request.Query["page"], out var page) || page < 1) page = 1;

            var changed = rows.OfType<JObject>().Where(r => Version(r) > version).OrderBy(Version).ToList();
            var lastPage = Math.Max(1, (changed.Count + pageSize - 1) / pageSize);
            var data = changed.Skip((page - 1) * pageSize).Take(pageSize).ToList();
            string PageUrl(int p) => $"{request.Path}?version={version}&page={p}";

            return new JObject
            {
                ["data"] = new JArray(data),
                ["current_page"] = page,
                ["last_page"] = lastPage,
                ["per_page"] = pageSize,
                ["total"] = changed.Count,
                ["from"] = data.Count == 0 ? null : (page - 1) * pageSize + 1,
                ["to"] = data.Count == 0 ? null : (page - 1) * pageSize + data.Count,
                ["path"] = request.Path.ToString(),
                ["first_page_url"] = PageUrl(1),
                ["last_page_url"] = PageUrl(lastPage),
                ["next_page_url"] = page < lastPage ? PageUrl(page + 1) : null,
                ["prev_page_url"] = page > 1 ? PageUrl(page - 1) : null,
                ["max_version"] = data.Count == 0 ? null : data.Max(Version)
            };
        }

        private static JToken Id(JObject row) => row.GetValue("Id", StringComparison.OrdinalIgnoreCase);

        private static long Version(JObject row) => row.Value<long?>("version") ?? 0;

        private static IResult Json(JToken token) => Results.Content(token.ToString(Formatting.None), "application/json");
    }
}
