/*
 * Brings a local directory in line with a list of expected blobs in three layers. First it matches
 * the expected blobs against the directory's file names and queues each blob whose file is missing
 * or whose hash differs from the blob's checksum. Then it transfers the queued blobs in chunks
 * that run at the same time and hashes each new file again. Last, it deletes the files that no
 * expected blob claimed. The set of local names is shared between the layers. Errors in one layer
 * do not stop the next; they are gathered and thrown together as one AggregateException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.Common.Extensions;

namespace Prinonor.BlobStorage.Services
{
    /// <summary>
    /// Synchronizes blobs with a file system directory.
    /// </summary>
    /// <seealso cref="TaskFunction{I, O}" />
    public class FileSystemBlobSynchronizer<TKey> : TaskFunction<FileSystemBlobSynchronizer<TKey>.Parameter, FileSystemBlobSynchronizer<TKey>.Parameter>
    {
        /// <summary>
        /// Input and output of the synchronizer; Execute passes it through unchanged.
        /// </summary>
        public struct Parameter
        {
            /// <summary>
            /// Within the synchronizer, count only drives progress reporting: a positive value
            /// sizes the stepped progress, and the default -1 turns it off.
            /// </summary>
            public Parameter(IEnumerable<IBlob<TKey>> expectedBlobsInFileSystem, int count = -1)
            {
                ExpectedBlobsInFileSystem = expectedBlobsInFileSystem;
                BlobCount = count;
            }

            /// <summary>
            /// Enumerated once, during the check layer. Each blob's Id, through ToString, is the
            /// file name expected in the base directory.
            /// </summary>
            public IEnumerable<IBlob<TKey>> ExpectedBlobsInFileSystem { get; }
            public int BlobCount { get; }

        }

        /// <summary>
        /// Directory whose top-level files are compared, hashed and deleted. The transferer's sink
        /// must write into this same directory, or the hash check after a download reads a
        /// different file.
        /// </summary>
        private readonly string _baseDirectory;
        private readonly IBlobHashFunction _blobHashFunction;
        private readonly BlobTransferer<TKey> _blobTransferer;
        private readonly int _concurrency;

        public FileSystemBlobSynchronizer(string baseDirectory, IBlobHashFunction blobHashFunction,
            BlobTransferer<TKey> blobTransferer, int concurrency = 3)
        {
            _baseDirectory = baseDirectory;
            _blobHashFunction = blobHashFunction;
            _blobTransferer = blobTransferer;
            _concurrency = concurrency;
        }

        #region Implementation of TaskFunction<Parameter,Parameter>

        protected override async Task<Parameter> Execute(Parameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            // Snapshot taken before any transfer, so files written by the download layer are not
            // in it and layer 3 cannot delete them.
            HashSet<string> allLocalBlobs = GetLocalBlobs();
            // With the default concurrency of 3 this is 9, the target number of download chunks. A
            // concurrency of zero makes the divisor in the chunk-size calculation zero.
            int downloadBufferCount = _concurrency * 3;

            // Layer 1: Check blobs which should be downloaded
            List<IBlob<TKey>> blobsToDownload = new List<IBlob<TKey>>();
            List<Exception> allExceptions = new List<Exception>();
            // Errors for single blobs come back in the returned list. Only an exception that ends
            // the whole check, such as cancellation, reaches the catch.
            try
            {
                List<Exception> exceptions =
                    await CheckBlobsToDownload(blobsToDownload, parameter, allLocalBlobs, ct, progress).ConfigureAwait(false);
                allExceptions.AddRange(exceptions);
            }
            catch (Exception exception)
            {
                allExceptions.Add(exception);
                // the check stopped early: the local files left unchecked may still be expected
                allLocalBlobs.Clear();
            }

            // Layer 2: Download blobs and verify their integrity
            if (blobsToDownload.Count > 0)
            {
                // Chunk size is the count divided by at most 9, rounded down, so there can be more
                // chunks than the target. For example, 20 blobs give size 20/9 = 2 and 10 chunks,
                // and 5 blobs give size 1 and 5 chunks. The Count check above keeps the divisor
                // from being zero.
                int splitLength = (blobsToDownload.Count / Math.Min(downloadBufferCount, blobsToDownload.Count));
                // Chunks run at the same time, and the blobs within a chunk go one after another.
                // A cancellation thrown by a chunk is not caught here: it leaves Execute directly
                // and skips layer 3.
                List<Exception>[] exceptions = await Task.WhenAll(
                        SplitList(blobsToDownload, splitLength)
                            .Select(list =>
                            {
                                return CreateDownloadBlobTask(list, ct);
                            }).ToList()
                ).ConfigureAwait(false);

                allExceptions.AddRange(exceptions.SelectMany(s => s));
            }
            // Layer 3: Remove local files which no longer exist in external resource
            List<Exception> removeExceptions = RemoveSuperfluousBlobs(allLocalBlobs);
            // The deletions covered only names that no expected blob claimed, or none at all when
            // the check was cut short.
            allExceptions.AddRange(removeExceptions);

            if (allExceptions.Count > 0)
            {
                // When this is thrown nothing is returned, so blobs that did succeed are not
                // reported.
                throw new AggregateException("Error while syncing blobs!", allExceptions);
            }

            return parameter;
        }

        /// <summary>
        /// Fills blobsToDownload in place. It also removes each matched name from
        /// alreadyExistingBlobsOnFileSystem, which is the set Execute later deletes from.
        /// </summary>
        private async Task<List<Exception>> CheckBlobsToDownload(List<IBlob<TKey>> blobsToDownload, Parameter parameter, HashSet<string> alreadyExistingBlobsOnFileSystem,
            CancellationToken ct, IProgress<ProgressState> progress)
        {
            SteppedProgress steps = null;
            // Progress is reported only for a positive BlobCount. With -1, steps stays null and
            // the null-conditional call below skips it.
            if (parameter.BlobCount > 0)
            {
                steps = new SteppedProgress(parameter.BlobCount, progress);
                steps.Start();
            }
            List<Exception> exceptions = new List<Exception>();
            foreach (IBlob<TKey> blob in parameter.ExpectedBlobsInFileSystem)
            {
                // Cancellation is thrown, not collected, so it leaves the loop and reaches the
                // catch in Execute.
                if (ct.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }

                try
                {
                    string localFile = blob.Id.ToString();
                    // Remove both tests whether the file is present and claims it, so a matched
                    // file survives layer 3 even when it is then queued for download. Names
                    // compare case-sensitively under the default string comparer.
                    bool blobExistsLocally = alreadyExistingBlobsOnFileSystem.Remove(localFile);
                    // If existing blob is can be loaded from file-system, then compare checksum
                    var isLocalFileHashEqualRemoteBlob = false;
                    if (blobExistsLocally)
                    {
                        // Only files that exist are hashed; a missing file goes straight to the
                        // download list.
                        isLocalFileHashEqualRemoteBlob = await IsLocalFileHashEqualRemoteBlob(blob, localFile).AnyContext();
                    }

                    if (!blobExistsLocally || !isLocalFileHashEqualRemoteBlob)
                    {
                        blobsToDownload.Add(blob);
                    }
                }
                catch (Exception exception)
                {
                    // If a blob fails here, for example while hashing, the error is recorded and
                    // the blob is neither queued nor deleted; the loop moves on to the next blob.
                    exceptions.Add(exception);
                }
                // The progress step is counted for failed blobs too.
                steps?.Next();
            }

            return exceptions;
        }

        /// <summary>
        /// Deletes each name relative to the base directory and collects the errors file by file,
        /// so one failing file does not stop the rest.
        /// </summary>
        private List<Exception> RemoveSuperfluousBlobs(IEnumerable<string> blobsToRemove)
        {
            List<Exception> exceptions = new List<Exception>();
            foreach (string file in blobsToRemove)
            {
                try
                {
                    File.Delete(Path.Combine(_baseDirectory, file));
                }
                catch (Exception exception)
                {
                    exceptions.Add(exception);
                }
            }

            return exceptions;
        }

        /// <summary>
        /// Plain string equality: the checksum must match the hash function's output exactly,
        /// including case and format.
        /// </summary>
        private async Task<bool> IsLocalFileHashEqualRemoteBlob(IBlob<TKey> blob, string localFile)
        {
            var localHash = await _blobHashFunction.ComputeHash(Path.Combine(_baseDirectory, localFile)).AnyContext();
            var remoteChecksum = blob.Checksum;
            return remoteChecksum == localHash;
        }

        private HashSet<string> GetLocalBlobs()
        {
            // Takes top-level files only and reduces them to bare file names, so they can be
            // compared with blob ids.
            IEnumerable<string> localFiles = Directory.EnumerateFiles(_baseDirectory).Select(Path.GetFileName);

            return new HashSet<string>(localFiles);
        }

        /// <summary>
        /// Processes one chunk in order. A blob whose transfer or hash fails is recorded, and the
        /// next blob still runs.
        /// </summary>
        private async Task<List<Exception>> CreateDownloadBlobTask(List<IBlob<TKey>> blobs, CancellationToken ct)
        {
            List<Exception> exceptions = new List<Exception>();

            foreach (IBlob<TKey> blob in blobs)
            {
                if (ct.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }

                try
                {
                    // The hash below reads the file named by the blob id in the base directory. It
                    // therefore checks this transfer only if the transferer's sink writes there,
                    // as FileSystemBlobSink does when built with the same directory.
                    await _blobTransferer.Transfer(blob, ct).ConfigureAwait(false);
                    (bool isCorrect, string localHash) = await IsChecksumCorrect(blob, blob.Id.ToString()).ConfigureAwait(false);
                    // On a mismatch the downloaded file is kept; the mismatch is only reported.
                    if (!isCorrect)
                    {
                        exceptions.Add(new Exception(
                            $"Local computed checksum {localHash} does not match the original checksum {blob.Checksum} of {blob}"));
                    }
                }
                catch (IOException exception)
                {
                    // IOException and all other exceptions are handled alike: recorded, and the
                    // loop goes on.
                    exceptions.Add(exception);
                }
                catch (Exception exception)
                {
                    exceptions.Add(exception);
                }
            }

            return exceptions;
        }

        /// <summary>
        /// Returns the computed hash as well, so the mismatch message can show it.
        /// </summary>
        private async Task<(bool isCorrect, string localHash)> IsChecksumCorrect(IBlob<TKey> blob, string localFile)
        {
            var localHash = await _blobHashFunction.ComputeHash(Path.Combine(_baseDirectory, localFile)).AnyContext();
            return (isCorrect: blob.Checksum == localHash, localHash);
        }

        /// <summary>
        /// Splits nested list into multiple sub-lists with size {nSize} per element.
        /// </summary>
        public static IEnumerable<List<T>> SplitList<T>(List<T> locations, int nSize)
        {
            // A size of zero or less yields one empty list, because i += nSize would never move
            // the loop forward.
            if (nSize <= 0)
            {
                yield return new List<T>();
                yield break;
            }

            for (int i = 0; i < locations.Count; i += nSize)
            {
                // For example, 5 items in size 2 give [0,1], [2,3] and [4]; GetRange copies each
                // range into a new list.
                yield return locations.GetRange(i, Math.Min(nSize, locations.Count - i));
            }
        }

        #endregion
    }
}
