/*
 * Computes a file's CRC32 checksum as a lowercase hex string, hashing on a thread-pool task so the
 * caller is not blocked while the file is read.
 */
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Force.Crc32;
using Prinonor.BlobStorage.Services;

namespace Prinonor.EntityModel.Synchronization.Services.BlobServices
{
    public class Crc32BlobHashFunction : IBlobHashFunction
    {
        public Task<string> ComputeHash(string filePath)
        {
            return Task.Run(() => ComputeHashInternal(filePath));
        }

        private string ComputeHashInternal(string filePath)
        {
            return CrcToString(CreateHash(filePath));
        }

        private byte[] CreateHash(string file)
        {
            // The file is opened read-only with FileShare.Read so other readers may keep it open;
            // a missing file makes the returned task fail.
            using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                HashAlgorithm algorithm = new Crc32Algorithm();
                var hashBytes = algorithm.ComputeHash(fs);

                return hashBytes;
            }
        }

        private static string CrcToString(byte[] crc)
        {
            var resultString = "";

            foreach (var crcByte in crc)
            {
                // Each byte becomes two lowercase hex digits; for example, bytes 0x0A and 0xFF
                // give "0aff".
                resultString += crcByte.ToString("x2");
            }

            return resultString;
        }
    }
}
