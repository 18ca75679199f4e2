/*
 * Computes a hash string for the file at a given path.
 */
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;

namespace Prinonor.BlobStorage.Services
{
    public interface IBlobHashFunction
    {
        Task<string> ComputeHash(string filePath);
    }
}
