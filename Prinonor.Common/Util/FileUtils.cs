/*
 * File helpers for copying a set of files into a directory and for listing the files whose path
 * contains a user id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Prinonor.Common.Util
{
    public static class FileUtils
    {
        public static Task CopyFilesTo(IEnumerable<string> filePaths, string destination)
        {
            // Runs synchronously before the task starts, so a bad destination throws to the caller
            // directly.
            Directory.CreateDirectory(destination);

            return Task.Run(() =>
            {
                foreach (var filePath in filePaths)
                {
                    var fileName = Path.GetFileName(filePath);
                    // Without overwrite, File.Copy throws IOException when the target exists,
                    // including when two sources share a file name.
                    File.Copy(filePath, Path.Combine(destination, fileName));
                }
            });
        }

        public static IEnumerable<string> GetFilesForUser(Guid userId, string dir)
        {
            // Matches the Guid's hyphenated lowercase text anywhere in the full path.
            return Directory.EnumerateFiles(dir).Where(path => path.Contains(userId.ToString()));
        }
    }
}
