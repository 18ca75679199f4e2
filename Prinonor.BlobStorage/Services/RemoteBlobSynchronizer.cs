/*
 * Uploads every expected blob through a BlobTransferer and reports which uploads succeeded. There
 * is no check or delete step: all blobs are sent, split into chunks that run at the same time
 * while the blobs inside a chunk go one by one. Each chunk returns its failures and its successes.
 * Execute merges them, writes the successes into the Parameter it returns, and throws one
 * AggregateException if any blob failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.Common.Net.Http;
using Prinonor.BlobStorage.Models;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;

namespace Prinonor.BlobStorage.Services
{
    /// <summary>
    /// Synchronizes blobs with a remote location.
    /// </summary>
    /// <seealso cref="TaskFunction{I, O}" />
    public class RemoteBlobSynchronizer<TKey> : TaskFunction<RemoteBlobSynchronizer<TKey>.Parameter,
        RemoteBlobSynchronizer<TKey>.Parameter>
    {
        private readonly string _baseDirectory;
        private readonly IBlobHashFunction _blobHashFunction;
        /// <summary>
        /// Carries out the transfer of each blob; the source and sink it joins are fixed when it is
        /// built.
        /// </summary>
        private readonly BlobTransferer<TKey> _blobTransferer;
        private readonly int _concurrency;

        public RemoteBlobSynchronizer(string baseDirectory, IBlobHashFunction blobHashFunction, BlobTransferer<TKey> blobTransferer,
            int concurrency = 3)
        {
            _baseDirectory = baseDirectory;
            _blobHashFunction = blobHashFunction;
            _blobTransferer = blobTransferer;
            _concurrency = concurrency;
        }

        #region Implementation of TaskFunction<Parameter,Parameter>

        protected override async Task<Parameter> Execute(Parameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            // Target chunk count, 9 for the default concurrency of 3. A concurrency of zero makes
            // the divisor below zero.
            int uploadBufferCount = _concurrency * 3;
            // Enumerates the expected blobs once. Nothing is compared with the remote, so every
            // blob is uploaded.
            List<IBlob<TKey>> blobsToUpload = parameter.ExpectedBlobsInRemote.ToList();

            // Parameter is a struct passed by value, so this list reaches the caller only through
            // the returned copy. When the AggregateException is thrown, the successes are not
            // returned.
            parameter.SuccessfullyUploadedBlobs = new List<IBlob<TKey>>();
            List<Exception> allExceptions = new List<Exception>();
            if (blobsToUpload.Count > 0)
            {
                // For example, 10 blobs give size 10/9 = 1 and 10 chunks of one, and 30 blobs give
                // size 3 and 10 chunks; the Count check keeps the divisor from being zero.
                int splitLength = (blobsToUpload.Count / Math.Min(uploadBufferCount, blobsToUpload.Count));
                // A cancellation thrown inside a chunk is not caught and ends Execute directly.
                Tuple<List<Exception>, List<IBlob<TKey>>>[] tuples = await Task.WhenAll(
                        SplitList(blobsToUpload, splitLength)
                            .Select(list =>
                            {
                                return CreateUploadBlobTask(list, ct);
                            }).ToList()
                ).ConfigureAwait(false);

                // Item1 holds a chunk's failures and Item2 its uploaded blobs.
                foreach (Tuple<List<Exception>, List<IBlob<TKey>>> tuple in tuples)
                {
                    allExceptions.AddRange(tuple.Item1);
                    parameter.SuccessfullyUploadedBlobs.AddRange(tuple.Item2);
                }
            }

            if (allExceptions.Count > 0)
            {
                throw new AggregateException("Error while syncing blobs!", allExceptions);
            }

            return parameter;
        }

        /// <summary>
        /// Returns the bare file names of the base directory's top-level files.
        /// </summary>
        private HashSet<string> GetLocalBlobs()
        {
            IEnumerable<string> localFiles = Directory.EnumerateFiles(_baseDirectory).Select(Path.GetFileName);

            return new HashSet<string>(localFiles);
        }

        /// <summary>
        /// A blob counts as uploaded only once Transfer completes without throwing; with a
        /// RemoteBlobSink, that means the remote answered 201 Created.
        /// </summary>
        private async Task<Tuple<List<Exception>, List<IBlob<TKey>>>> CreateUploadBlobTask(List<IBlob<TKey>> blobs, CancellationToken ct)
        {
            List<Exception> exceptions = new List<Exception>();
            List<IBlob<TKey>> successfullyUploadedBlobs = new List<IBlob<TKey>>();

            foreach (IBlob<TKey> blob in blobs)
            {
                if (ct.IsCancellationRequested)
                {
                    // Cancellation is thrown rather than recorded, so the successes already
                    // gathered in this chunk are not returned.
                    throw new TaskCanceledException();
                }

                try
                {
                    await _blobTransferer.Transfer(blob, ct).ConfigureAwait(false);
                    successfullyUploadedBlobs.Add(blob);
                }
                catch (ApiException exception)
                {
                    // All three handlers record the exception and go on with the next blob.
                    exceptions.Add(exception);
                }
                catch (IOException exception)
                {
                    exceptions.Add(exception);
                }
                catch (Exception exception)
                {
                    exceptions.Add(exception);
                }
            }

            return new Tuple<List<Exception>, List<IBlob<TKey>>>(exceptions, successfullyUploadedBlobs);
        }

        /// <summary>
        /// A size of zero or less yields one empty list, because the loop would never move forward.
        /// Otherwise it yields consecutive ranges with a shorter last one; for example, 7 items in
        /// size 3 give 3, 3 and 1.
        /// </summary>
        public static IEnumerable<List<T>> SplitList<T>(List<T> locations, int nSize)
        {
            if (nSize <= 0)
            {
                yield return new List<T>();
                yield break;
            }

            for (int i = 0; i < locations.Count; i += nSize)
            {
                yield return locations.GetRange(i, Math.Min(nSize, locations.Count - i));
            }
        }

        #endregion

        /// <summary>
        /// Represents parameters/output for <see cref="RemoteBlobSynchronizer{TKey}"/>.
        /// </summary>
        public struct Parameter
        {
            public Parameter(IEnumerable<IBlob<TKey>> expectedBlobsInRemote, int count = -1)
            {
                ExpectedBlobsInRemote = expectedBlobsInRemote;
                BlobCount = count;
                // Starts with an empty list, which Execute replaces with a fresh one before
                // filling it.
                SuccessfullyUploadedBlobs = new List<IBlob<TKey>>();
            }

            /// <summary>
            /// Gets the blobs that are expected to be in the remote location.
            /// </summary>
            public IEnumerable<IBlob<TKey>> ExpectedBlobsInRemote { get; }

            /// <summary>
            /// Gets the blobs that were successfully uploaded by this synchronizer.
            /// </summary>
            public IList<IBlob<TKey>> SuccessfullyUploadedBlobs { get; set; }

            /// <summary>
            /// Gets the count of blobs that are expected to be in the remote location.
            /// </summary>
            public int BlobCount { get; }
        }
    }
}
