/*
 * Saves an in-memory stream as a named file in a folder, and supplies a path asynchronously.
 */
using System.Threading.Tasks;
using System.IO;

namespace Prinonor.EntityModel.Synchronization.Services.BlobServices
{
    public interface IBlobPathService
    {
        Task Save(string folderPath, string fileName, MemoryStream stream);
        Task<string> GetPath();
    }
}
