/*
 * Implements IRemoteLocation over a supplied HttpClient: loading is an HTTP GET that returns the
 * body stream, and saving posts the stream as multipart form data.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Prinonor.BlobStorage.Services
{
    public class HttpRemoteLocation : IRemoteLocation
    {
        private readonly HttpClient _httpClient;

        public HttpRemoteLocation(HttpClient httpClient)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }

        public Task<Stream> Load(string location)
        {
            // GetStreamAsync throws HttpRequestException when the status is not a success.
            return _httpClient.GetStreamAsync(location);
        }

        public async Task<HttpResponseMessage> SaveAsFormData(string location, Stream stream, string formFieldName)
        {
            var content = new MultipartFormDataContent();
            content.Add(new StreamContent(stream), formFieldName, "anyfile");
            // The response is returned without a status check; handling the status and disposing
            // the response are left to the caller.
            return await _httpClient.PostAsync(location, content);
        }
    }
}
