/*
 * File access by path: reads a file into a memory stream, or deletes a named file inside a folder.
 */
using System.IO;
using System.Threading.Tasks;

namespace TalroVia.Core.Shared.Contracts;

public interface ISollalorBlobPathService
{
    Task<MemoryStream> ReadFile(string filepath);
    Task Delete(string folderPath, string fileName);
}
