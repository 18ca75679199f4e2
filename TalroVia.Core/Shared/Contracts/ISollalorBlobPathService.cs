using System.Diagnostics.Contracts;
using System.IO;
using System.Runtime.InteropServices.JavaScript;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace TalroVia.Core.Shared.Contracts;

public interface ISollalorBlobPathService
{
    Task<MemoryStream> ReadFile(string filepath);
    Task Delete(string folderPath, string fileName);
}
