/*
 * Checks blob moving on plain temporary folders. A FileSystemBlobSource reads files named by blob
 * Id from one folder, a FileSystemBlobSink writes them into another, and BlobTransferer carries
 * the given blobs from source to sink. A second test runs a FileSystemBlobSynchronizer with a
 * token that is already cancelled, and checks that a file present beforehand survives.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Extensions;
using Prinonor.BlobStorage.Models;
using Prinonor.BlobStorage.Services;
using Xunit;

namespace TalroVia.Tests.BlobStorage
{
    public class BlobTransfererTests
    {
        /// <summary>
        /// Minimal IBlob with a fresh Guid per instance; Checksum and Mimetype stay null, so only
        /// the Id is used to name and locate the files.
        /// </summary>
        private class Blob : IBlob<Guid>
        {
            public Guid Id { get; set; } = Guid.NewGuid();
            public string Checksum { get; set; }
            public string Mimetype { get; set; }
        }

        [Fact]
        public async Task TransfersBlobsBetweenFolders()
        {
            var source = Directory.CreateTempSubdirectory().FullName;
            var sink = Directory.CreateTempSubdirectory().FullName;
            var blobs = new[] {new Blob(), new Blob()};
            foreach (var blob in blobs)
            {
                // Each file is named by the Id's string form and holds text containing that Id, so
                // every sink file can be matched to its own blob.
                File.WriteAllText(Path.Combine(source, blob.Id.ToString()), "content " + blob.Id);
            }

            var transferer = new BlobTransferer<Guid>(new FileSystemBlobSource<Guid>(source), new FileSystemBlobSink<Guid>(sink));
            await transferer.Transfer(blobs);

            foreach (var blob in blobs)
            {
                Assert.Equal("content " + blob.Id, File.ReadAllText(Path.Combine(sink, blob.Id.ToString())));
            }
        }

        [Fact]
        public async Task ASyncStoppedWhileCheckingKeepsTheExpectedFiles()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var blob = new Blob();
            File.WriteAllText(Path.Combine(folder, blob.Id.ToString()), "content");
            var synchronizer = new FileSystemBlobSynchronizer<Guid>(folder, null, null);

            // The token is created cancelled, so the run is stopped from the start; the test
            // expects this to surface as an AggregateException and leaves the existing file in
            // place.
            await Assert.ThrowsAsync<AggregateException>(() => synchronizer.Run(
                new FileSystemBlobSynchronizer<Guid>.Parameter(new[] {blob}), new CancellationToken(true)));

            Assert.True(File.Exists(Path.Combine(folder, blob.Id.ToString())));
        }
    }
}
