/*
 * Makes a local blob directory match a remote set. Each blob to update is queued for download
 * unless a file named by its id exists and hashes to the blob's checksum. Queued blobs are split
 * into partitions that download in parallel and are rehashed afterwards, and then local files that
 * are neither expected nor among the blobs to update are deleted. Errors from checking,
 * downloading and deleting are collected instead of stopping the run, and are thrown together at
 * the end as one AggregateException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;
using Prinonor.BlobStorage.Services;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;

namespace Prinonor.EntityModel.Synchronization.Services.BlobServices
{
    public class FileSystemSynchronizer<TKey> : TaskFunction<FileSystemSynchronizer<TKey>.Parameter, FileSystemSynchronizer<TKey>.Parameter>
    {
        /// <summary>
        /// Serves as both the input and the result of the task; a BlobCount above zero turns on
        /// stepped progress for the check loop, and the default of -1 leaves it off.
        /// </summary>
        public struct Parameter
        {
            public Parameter(IEnumerable<IBlob<TKey>> blobsToUpdate, IEnumerable<IBlob<TKey>> expectedBlobsInFileSystem, int count = -1)
            {
                BlobsToUpdate = blobsToUpdate;
                ExpectedBlobsInFileSystem = expectedBlobsInFileSystem;
                BlobCount = count;
            }

            public IEnumerable<IBlob<TKey>> ExpectedBlobsInFileSystem { get; }
            public IEnumerable<IBlob<TKey>> BlobsToUpdate { get; }
            public int BlobCount { get; }
        }

        private readonly string _baseDirectory;
        private readonly IBlobHashFunction _blobHashFunction;
        private readonly BlobTransferer<TKey> _blobTransferer;

        /// <summary>
        /// Execute sets the download buffer to three times this value; it must be positive, since
        /// zero makes the partition size divide by zero.
        /// </summary>
        private readonly int _concurrency;

        public FileSystemSynchronizer(
            string baseDirectory, 
            IBlobHashFunction blobHashFunction,
            BlobTransferer<TKey> blobTransferer, int concurrency = 3)
        {
            _baseDirectory = baseDirectory;
            _blobHashFunction = blobHashFunction;
            _blobTransferer = blobTransferer;
            _concurrency = concurrency;
        }

        protected override async Task<Parameter> Execute(Parameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            // This set is built before checking and is changed by CheckBlobsToDownload, which
            // removes each name it finds; whatever is left becomes the deletion candidates. A
            // missing base directory throws here, outside the error collection.
            var allLocalBlobs = GetLocalBlobs();
            var downloadBufferCount = _concurrency * 3;
            var blobsToDownload = new List<IBlob<TKey>>();
            var allExceptions = new List<Exception>();

            try
            {
                // An error escaping the check loop, including its TaskCanceledException, is
                // recorded here, so blobs already queued are still downloaded.
                var blobCheckExceptions = await CheckBlobsToDownload(blobsToDownload, parameter, allLocalBlobs, ct, progress).ConfigureAwait(false);
                allExceptions.AddRange(blobCheckExceptions);
            }
            catch (Exception e)
            {
                allExceptions.Add(e);
            }

            if (blobsToDownload.Count > 0)
            {
                // Aims at roughly downloadBufferCount partitions: concurrency 3 gives 9, so 20
                // blobs give size 20/9 = 2 and 10 lists, but 17 blobs give size 1 and 17 lists.
                var partitionSize = blobsToDownload.Count / Math.Min(downloadBufferCount, blobsToDownload.Count);
                var partitions = SplitList(blobsToDownload, partitionSize);

                //If we are feeding more than an amount, we should split the tasks into multiple tasks
                var downloadTasks = partitions
                    .Select(list => CreateDownloadBlobTask(list, ct))
                    .ToList();

                // ToList above starts every partition at once, and their exception lists are
                // flattened here; a TaskCanceledException from a partition escapes WhenAll and
                // ends Execute directly.
                var downloadExceptions = await Task.WhenAll(downloadTasks).ConfigureAwait(false);
                allExceptions.AddRange(downloadExceptions.SelectMany(s => s));
            }

            var requiredBlobs = parameter.ExpectedBlobsInFileSystem
                .Select(blob => blob.Id.ToString());

            // A file whose name matched a blob to update was already removed from the set, so it
            // is kept even when it is not expected.
            var removalExceptions = RemoveSuperfluousBlobs(allLocalBlobs.Except(requiredBlobs));
            allExceptions.AddRange(removalExceptions);

            if (allExceptions.Count > 0)
            {
                throw new AggregateException("Error while syncing blobs!", allExceptions);
            }


            return parameter;
        }

        /// <summary>
        /// Queues a blob when no local file carries its id or when that file's hash differs from
        /// the blob's checksum; a failure on one blob is recorded and the loop moves on, with one
        /// progress step per blob either way.
        /// </summary>
        private async Task<List<Exception>> CheckBlobsToDownload(List<IBlob<TKey>> blobsToDownload, Parameter parameter, HashSet<string> alreadyExistingBlobsOnFileSystem, CancellationToken ct, IProgress<ProgressState> progress)
        {
            SteppedProgress steps = null;
            if (parameter.BlobCount > 0)
            {
                steps = new SteppedProgress(parameter.BlobCount, progress);
                steps.Start();
            }

            var exceptions = new List<Exception>();

            foreach (var blob in parameter.BlobsToUpdate)
            {
                if (ct.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }


                try
                {
                    var localFile = blob.Id.ToString();
                    // Remove both tests for the file and takes it out of the deletion candidates.
                    var blobExistsLocally = alreadyExistingBlobsOnFileSystem.Remove(localFile);
                    var isLocalFileHashEqualRemoteBlob = false;
                    if (blobExistsLocally)
                    {
                        isLocalFileHashEqualRemoteBlob = await IsLocalFileHashEqualRemoteBlob(blob, localFile).AnyContext();
                    }

                    if (!blobExistsLocally || !isLocalFileHashEqualRemoteBlob)
                    {
                        blobsToDownload.Add(blob);
                    }
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }

                steps?.Next();
            }

            return exceptions;
        }

        private List<Exception> RemoveSuperfluousBlobs(IEnumerable<string> blobsToRemove)
        {
            var exceptions = new List<Exception>();

            foreach (var blobFileName in blobsToRemove)
            {
                try
                {
                    // File.Delete does not throw for a file that is already gone, so only failures
                    // such as a locked file are collected.
                    File.Delete(Path.Combine(_baseDirectory, blobFileName));
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            return exceptions;
        }

        private async Task<bool> IsLocalFileHashEqualRemoteBlob(IBlob<TKey> blob, string localFile)
        {
            // This check is relatively expensive...
            var hash = await _blobHashFunction.ComputeHash(Path.Combine(_baseDirectory, localFile)).AnyContext();

            // This is a case-sensitive string comparison, so the stored checksum must use the same
            // text form that the hash function returns.
            var isLocalFileBlobEqual = blob.Checksum == hash;

            return isLocalFileBlobEqual;
        }

        private HashSet<string> GetLocalBlobs()
        {
            var localFiles = Directory.EnumerateFiles(_baseDirectory)
                .Select(Path.GetFileName);

            return new HashSet<string>(localFiles);
        }


        /// <summary>
        /// Transfers one partition's blobs one after another and then rehashes each file; a
        /// mismatch is recorded as an exception and the file stays in place.
        /// </summary>
        private async Task<List<Exception>> CreateDownloadBlobTask(List<IBlob<TKey>> blobs, CancellationToken ct)
        {
            var exceptions = new List<Exception>();

            foreach (var item in blobs)
            {
                if (ct.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }

                try
                {
                    await _blobTransferer.Transfer(item, ct).ConfigureAwait(false);
                    var (checksumResult, checksum) = await IsChecksumCorrect(item, item.Id.ToString()).ConfigureAwait(false);
                    if (!checksumResult)
                    {
                        exceptions.Add(new Exception($"Local computed checksum {checksum} does not match the original checksum {item.Checksum} of {item}"));
                    }
                }
                catch (IOException e)
                {
                    exceptions.Add(e);
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            return exceptions;
        }

        private async Task<(bool result, string checksum)> IsChecksumCorrect(IBlob<TKey> blob, string localFile)
        {
            var hash = await _blobHashFunction.ComputeHash(Path.Combine(_baseDirectory, localFile)).AnyContext();

            return (blob.Checksum == hash, hash);
        }

        /// <summary>
        /// Cuts the list into consecutive chunks of nSize, with a shorter last chunk; for example,
        /// 5 items at size 2 give [0,1], [2,3], [4], and an empty list yields no chunk.
        /// </summary>
        public static IEnumerable<List<T>> SplitList<T>(List<T> locations, int nSize)
        {

            if (nSize <= 0)
            {
                yield return new List<T>();
            }

            for (int i = 0; i < locations.Count; i += nSize)
            {
                yield return locations.GetRange(i, Math.Min(nSize, locations.Count - i));
            }
        }
    }
}
