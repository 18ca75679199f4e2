/*
 * Synchronizes binary blobs between a local directory and a remote HTTP endpoint, and reads blob
 * records from the user's sync-state database. Sync runs Download and then Upload. Each phase
 * pairs a source with a sink in a transferer, uses CRC32 hashing, and hands a list of blob records
 * to a synchronizer that runs up to `concurrency` transfers. Remote addresses come from
 * LocationForBlob. Local files are named by the blob's Guid inside the directory returned by the
 * path service. Each Upload replaces the SuccessfullyUploadedBlobIds list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.BlobStorage.Models;
using Prinonor.BlobStorage.Services;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.Util;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using Prinonor.EntityModel.Synchronization.Models.Database.Blob;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Configuration;
using Prinonor.EntityModel.Synchronization.Services.User;
using Prinonor.MediaViewer.Core.Services.BlobLoader;

namespace Prinonor.EntityModel.Synchronization.Services.BlobServices
{
  public class BlobService : IBlobLoaderService, IBlobService
  {
    private readonly IHttpClientProvider _httpProvider;
    private readonly IUserService _userService;
    private readonly IAppConfiguration _appConfig;
    private readonly IBlobPathService _pathService;
    private readonly IBlobUploadIdentityManager _blobUploadIdentityManager;
    /// <summary>
    /// Null until the first Upload runs. After that it holds only the IDs confirmed by the most
    /// recent run, and is empty if nothing was queued.
    /// </summary>
    private IList<Guid> _successfullyUploadedBlobIds;
    public IList<Guid> SuccessfullyUploadedBlobIds => _successfullyUploadedBlobIds;

    public BlobService(
      IHttpClientProvider httpProvider,
      IUserService userService,
      IAppConfiguration appConfig,
      IBlobPathService pathService,
      IBlobUploadIdentityManager blobUploadIdentityManager)
    {
      _httpProvider = httpProvider;
      _userService = userService;
      _appConfig = appConfig;
      _pathService = pathService;
      _blobUploadIdentityManager = blobUploadIdentityManager;
    }

    public async Task Sync(
      int concurrency = 3,
      IProgress<ProgressState> progress = null,
      CancellationToken ct = default)
    {
      // Download is awaited to completion before Upload starts, so an exception thrown by Download
      // means Upload is never attempted.
      await Download(concurrency, progress, ct);
      await Upload(concurrency, progress, ct);
    }

    /// <summary>
    /// Run a blob download sync operation
    /// </summary>
    /// <param name="concurrency">How many concurrent downloads to run.</param>
    /// <param name="progress">Report progress</param>
    /// <param name="ct">Cancellation Token.</param>
    private async Task Download(
      int concurrency = 3,
      IProgress<ProgressState> progress = null,
      CancellationToken ct = default)
    {
      var path = await _pathService.GetPath().AnyContext();
      // Downloaded blobs are written into the local blob directory, and the synchronizer below is
      // given this same path.
      var storeBlobsTask = new FileSystemBlobSink<Guid>(path);
      var downloadTransferer = new BlobTransferer<Guid>(new RemoteBlobSource<Guid>(
        new HttpRemoteLocation(_httpProvider.HttpClient), LocationForBlob), storeBlobsTask);
      var hashFunction = new Crc32BlobHashFunction();
      var synchronizer = new FileSystemSynchronizer<Guid>(path, hashFunction, downloadTransferer, concurrency);
      // The candidates are the records changed since the last successful sync, or every record on
      // a first sync. The full local record set is passed alongside them.
      var blobsToDownload = await GetChangedBlobsSinceLastSync().AnyContext();
      var localBlobs = await GetBlobs().AnyContext();
      // When nothing has changed, the synchronizer is never run, so no progress is reported for
      // this phase.
      if (blobsToDownload.Count == 0) return;
      await synchronizer.Run(new FileSystemSynchronizer<Guid>.Parameter(blobsToDownload, localBlobs, blobsToDownload.Count), ct, progress).AnyContext();
    }
    

    private async Task Upload(
      int concurrency = 3,
      IProgress<ProgressState> progress = null,
      CancellationToken ct = default)
    {
      var path = await _pathService.GetPath().AnyContext();
      var source = new FileSystemBlobSource<Guid>(path);
      var remote = new RemoteBlobSink<Guid>(new HttpRemoteLocation(_httpProvider.HttpClient), LocationForBlob);

      var transferer = new BlobTransferer<Guid>(source, remote);
      var hashFunction = new Crc32BlobHashFunction();
      var synchronizer = new RemoteBlobSynchronizer<Guid>(path, hashFunction, transferer, concurrency);

      // The list is reset before the early return, so a run with no pending uploads leaves an
      // empty list rather than the previous run's IDs.
      _successfullyUploadedBlobIds = new List<Guid>();
      // Upload candidates come from the pending upload entities, each resolved to its blob record
      // through GetBlobForId.
      var blobsToUpload = await GetBlobUploadEntityBlobs().AnyContext();
      if (blobsToUpload.Count == 0) return;
      var result = await synchronizer.Run(
          new RemoteBlobSynchronizer<Guid>.Parameter(blobsToUpload, blobsToUpload.Count), ct, progress)
        .AnyContext();
      // Only blobs that the synchronizer reports as uploaded are recorded; failed transfers are
      // left out of the list.
      foreach (var blob in result.SuccessfullyUploadedBlobs)
        _successfullyUploadedBlobIds.Add(blob.Id);
    }

    /// <summary>
    /// Both the download source and the upload sink use this address: the base URL, the blob
    /// segment and the Guid string joined as path segments.
    /// </summary>
    protected string LocationForBlob(IBlob<Guid> blob) =>
      UrlPath.Combine(_appConfig.BaseUrl, _appConfig.BlobUrl, blob.Id.ToString());

    public async Task<IList<Models.Database.Blob.Blob>> GetBlobs()
    {
      var conn = await _userService.GetUserConnection().AnyContext();
      var blobRepf = conn.SyncStateEntityManager
        .RepositoryFor<Models.Database.Blob.Blob>();
      // If the repository lookup yields null, an empty list is returned instead of failing.
      if (blobRepf != null) return await blobRepf.Fetch().AnyContext();
      return new List<Models.Database.Blob.Blob>();
    }

    /// <summary>
    /// Get all the blobs that need downloading based on last successful sync and the created at date of the blobs.
    /// </summary>
    private async Task<IList<Models.Database.Blob.Blob>> GetChangedBlobsSinceLastSync()
    {
      var lastSyncDate = await _userService.GetLastSuccessfulSyncDate().AnyContext();
      // With no recorded successful sync, every record is treated as changed.
      if (!lastSyncDate.HasValue)
      {
        return await GetBlobs().AnyContext();
      }

      var conn = await _userService.GetUserConnection().AnyContext();
      // The stored date is read as UTC (zero offset) so it can be compared with UpdatedAt. The
      // comparison is strict, so a blob updated at exactly the sync instant is not fetched.
      var lastSyncDateUnwrapped = new DateTimeOffset(lastSyncDate.Value, TimeSpan.Zero);
      return await conn.SyncStateEntityManager.RepositoryFor<Models.Database.Blob.Blob>()
        .Query().Where(it =>
          it.UpdatedAt > lastSyncDateUnwrapped)
        .Fetch().AnyContext();
    }

    private async Task<IList<Models.Database.Blob.Blob>> GetBlobUploadEntityBlobs()
    {
      var blobs = new List<Models.Database.Blob.Blob>();
      // Records are resolved one at a time, in the order the upload entities are returned.
      var uploadEntities = await _blobUploadIdentityManager.GetBlobUploadEntities();
      foreach (var uploadEntity in uploadEntities)
      {
        var blob = await GetBlobForId(uploadEntity.BlobId);
        blobs.Add(blob);
      }

      return blobs;
    }

    public async Task<Stream> GetStreamForBlob(IBlob<Guid> blob)
    {
      var path = await _pathService.GetPath().AnyContext();
      try
      {
        // The local file name is the bare Guid. A missing file is logged and returns null, while
        // other I/O errors, such as a missing directory, propagate to the caller.
        return File.OpenRead(Path.Combine(path, blob.Id.ToString()));
      }
      catch (FileNotFoundException e)
      {
        Logger.Error($"Could not load Blob {blob}! {e}");
        return null;
      }
    }

    public async Task<Models.Database.Blob.Blob> GetBlobForId(Guid? id)
    {
      // A null or empty Guid returns null without touching the database.
      if (id == null || id == Guid.Empty) return null;
      var uuid = id.Value;
      return await (await _userService.GetUserConnection().AnyContext()).SyncStateEntityManager.RepositoryFor<Models.Database.Blob.Blob>()
        .FetchOne(blob => blob.Id.Equals(uuid)).AnyContext();
    }

    public async Task Save(Guid id, string checksum, string mimetype, long size)
    {
      // UpdatedAt is set to now, so a record saved after the last successful sync is later than
      // that date and is picked up by the next download pass.
      var blob = new Models.Database.Blob.Blob()
      {
        Id = id,
        Checksum = checksum,
        CreatedAt = DateTime.UtcNow,
        UpdatedAt = DateTime.UtcNow,
        Mimetype = mimetype,
        Size = size
      };
      var conn = await _userService.GetUserConnection().AnyContext();
      var repo = conn.SyncStateEntityManager.RepositoryFor<Models.Database.Blob.Blob>();

      // The insert runs inside a transaction on the user's connection.
      await conn.RunInTransaction(_ => repo.Insert(blob)).AnyContext();
      await GetBlob(id);
    }

    public async Task<IBlob<Guid>> GetBlob(Guid? blobId)
    {
      return await GetBlobForId(blobId).AnyContext();
    }

    public async Task<List<Guid>> GetAllBlobs()
    {
      var di = await _pathService.GetPath().AnyContext();

      // Every file name in the blob directory must parse as a Guid; Guid.Parse throws
      // FormatException on any other file.
      return (from file in Directory.GetFiles(di) select Path.GetFileName(file) into fileName select Guid.Parse(fileName)).ToList();
    }
  }
}
