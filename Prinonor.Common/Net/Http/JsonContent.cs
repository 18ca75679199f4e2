/*
 * HTTP content that writes an object as UTF-8 JSON with a given Newtonsoft serializer.
 * Serialization is deferred until the content is sent.
 */
using Newtonsoft.Json;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Prinonor.Common.Net.Http
{
    public class JsonContent : HttpContent
    {
        private readonly JsonSerializer _serializer;
        private readonly object _serializationTarget;

        public JsonContent(JsonSerializer serializer, object serializationTarget)
        {
            _serializer = serializer;
            _serializationTarget = serializationTarget;

            // The charset comes from Encoding.UTF8.WebName, which is "utf-8".
            Headers.ContentType = new MediaTypeHeaderValue("application/json") {CharSet = Encoding.UTF8.WebName};
            Headers.ContentEncoding.Add(Encoding.UTF8.WebName);
        }

        protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            // UTF8Encoding(false) writes no byte-order mark. leaveOpen keeps the transport stream
            // open after the writer is disposed.
            using (var sw = new StreamWriter(stream, new UTF8Encoding(false), 1024, leaveOpen: true))
            using (var jsonWriter = new JsonTextWriter(sw))
            {
                _serializer.Serialize(jsonWriter, _serializationTarget);
                // Flushing pushes any buffered text into the stream before the writers are
                // disposed.
                jsonWriter.Flush();
            }
            // The work is done synchronously above, so an already completed task is returned.
            return Task.FromResult<bool>(true);
        }

        /// <summary>
        /// Reporting the length as unknown means the size is never computed ahead of the write.
        /// </summary>
        protected override bool TryComputeLength(out long length)
        {
            length = -1;
            return false;
        }
    }
}
