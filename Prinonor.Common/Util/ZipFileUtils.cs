/*
 * Builds a zip archive from a directory on the thread pool so that callers can await it; failures,
 * such as an existing destination file, surface through the returned task.
 */
using System.IO.Compression;
using System.Threading.Tasks;

namespace Prinonor.Common.Util
{
    public static class ZipFileUtils
    {
        public static Task CreateFromDirectory(string directory, string zipDestinationPath)
        {
            return Task.Run(() =>
            {
                ZipFile.CreateFromDirectory(directory, zipDestinationPath);
            });
        }
    }
}
