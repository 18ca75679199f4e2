/*
 * Loads a stream from a location string, or posts a stream there as form data.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Prinonor.BlobStorage.Services
{
    public interface IRemoteLocation
    {
        Task<Stream> Load(string location);
        Task<HttpResponseMessage> SaveAsFormData(string location, Stream stream, string formFieldName);
    }
}
