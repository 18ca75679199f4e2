/*
 * Keeps blob files in a local folder in step with a remote HTTP blob store, and keeps their
 * metadata rows in the signed-in user's sync database. Sync downloads first and then uploads. Each
 * direction builds its own transfer chain: a source, a sink, a CRC32 hash function and a
 * synchronizer, all rooted at the folder from the path service. The remaining methods read, insert
 * and delete Blob rows and resolve a blob's local file. A local file is named after the blob's
 * Guid, so the ID links a row to its file.
 */
using TalroVia.Core.Shared.Contracts;
using Prinonor.BlobStorage.Models;
using Prinonor.BlobStorage.Services;
using Prinonor.ContentModel.Progress;
using Prinonor.EntityModel.Synchronization.EntityManagement;
using Prinonor.EntityModel.Synchronization.Models.Database.Blob;
using Prinonor.EntityModel.Synchronization.Services.BlobServices;
using Prinonor.EntityModel.Synchronization.Services.ClientProvider;
using Prinonor.EntityModel.Synchronization.Services.Configuration;
using Prinonor.EntityModel.Synchronization.Services.User;
using Prinonor.MediaViewer.Core.Services.BlobLoader;
using Sentry;
using BlobTransferer = Prinonor.BlobStorage.Services.BlobTransferer<System.Guid>;
using IBlob = Prinonor.BlobStorage.Models.IBlob<System.Guid>;

namespace TalroVia.Core.Shared.Services.Sync;

public class SollalorBlobService : IBlobLoaderService, IBlobService, ISollalorBlobService
{
    private readonly IHttpClientProvider _httpProvider;
    private readonly IUserService _userService;
    private readonly IAppConfiguration _appConfig;
    private readonly IBlobPathService _pathService;
    private readonly IBlobUploadIdentityManager _blobUploadIdentityManager;
    /// <summary>
    /// Holds the IDs confirmed by the most recent Upload; it stays empty until an upload has run.
    /// </summary>
    public IList<Guid> SuccessfullyUploadedBlobIds => _successfullyUploadedBlobIds;
    private IList<Guid> _successfullyUploadedBlobIds = new List<Guid>();

    public SollalorBlobService(IHttpClientProvider httpProvider, IUserService userService,
        IAppConfiguration appConfig, IBlobPathService pathService, IBlobUploadIdentityManager blobUploadIdentityManager)
    {
        _httpProvider = httpProvider;
        _userService = userService;
        _appConfig = appConfig;
        _pathService = pathService;
        _blobUploadIdentityManager = blobUploadIdentityManager;
    }
    /// <summary>
    /// Downloads run before uploads, and each step is awaited, so the two directions never overlap;
    /// the same concurrency, progress sink and token go to both.
    /// </summary>
    public async Task Sync(
        int concurrency = 3,
        IProgress<ProgressState>? progress = null,
        CancellationToken ct = default)
    {
        await Download(concurrency, progress, ct).ConfigureAwait(false);
        await Upload(concurrency, progress, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Brings remote blobs into the local folder. The download uses its own HttpClient, which is
    /// disposed when the method ends.
    /// </summary>
    private async Task Download(
        int concurrency = 3,
        IProgress<ProgressState>? progress = null,
        CancellationToken ct = default)
    {
        var blobLocation = await _pathService.GetPath().AnyContext();
        var blobSink = new FileSystemBlobSink<Guid>(blobLocation, 4096);
        using var httpClient = new HttpClient();
        var remoteLocation = new HttpRemoteLocation(httpClient);
        var remoteSource = new RemoteBlobSource<Guid>(remoteLocation, LocationForBlob);
        var transferer = new BlobTransferer(remoteSource, blobSink);
        var hashFunction = new Crc32BlobHashFunction();

        var synchronizer = new FileSystemSynchronizer<Guid>(blobLocation, hashFunction, transferer, concurrency);
        // Only blobs changed since the last successful sync are counted for transfer, while the
        // full list goes along beside them; with no changes the synchronizer is never started.
        var blobs = await GetChangedBlobsSinceLastSync().AnyContext();
        var allBlobs = await GetBlobs().AnyContext();
        var blobCount = blobs.Count;
        if (blobCount > 0)
        {
            await synchronizer.Run(new FileSystemSynchronizer<Guid>.Parameter(blobs, allBlobs, blobCount), ct, progress).AnyContext();
        }
    }

    /// <summary>
    /// Pushes every blob that has an upload identity to the remote store, using the provider's
    /// shared HttpClient, which this method does not dispose.
    /// </summary>
    private async Task Upload(
        int concurrency = 3,
        IProgress<ProgressState>? progress = null,
        CancellationToken ct = default)
    {
        string blobLocation = await _pathService.GetPath().AnyContext();
        var localSource = new FileSystemBlobSource<Guid>(blobLocation);
        var remoteLocation = new HttpRemoteLocation(_httpProvider.HttpClient);
        var blobSink = new RemoteBlobSink<Guid>(remoteLocation, LocationForBlob);
        var transferer = new BlobTransferer(localSource, blobSink);
        var hashFunction = new Crc32BlobHashFunction();
        var synchronizer = new RemoteBlobSynchronizer<Guid>(blobLocation, hashFunction, transferer, concurrency);
        // A fresh list replaces the old one, so SuccessfullyUploadedBlobIds reports only this run;
        // a caller still holding the earlier list keeps its old contents.
        _successfullyUploadedBlobIds = new List<Guid>();
        var blobs = await GetBlobUploadEntityBlobs().AnyContext();
        var blobCount = blobs.Count;
        if (blobCount > 0)
        {
            var parameter = await synchronizer.Run(new RemoteBlobSynchronizer<Guid>.Parameter(blobs, blobCount), ct, progress)
                .AnyContext();
            foreach (var blob in parameter.SuccessfullyUploadedBlobs)
            {
                _successfullyUploadedBlobIds.Add(blob.Id);
            }
        }
    }

    /// <summary>
    /// Builds a blob's remote URL as BaseUrl, then BlobUrl, then the blob's Guid. Download uses it
    /// as the source address and Upload as the target address.
    /// </summary>
    protected string LocationForBlob(IBlob blob)
    {
        return Prinonor.Common.Util.UrlPath.Combine(_appConfig.BaseUrl, _appConfig.BlobUrl, blob.Id.ToString());
    }

    /// <summary>
    /// When the user's database has no Blob repository, this returns an empty list instead of
    /// failing.
    /// </summary>
    public async Task<IList<Blob>> GetBlobs()
    {
        var dbConnection = await _userService.GetUserConnection().AnyContext();
        ISyncStateEntityRepository<Blob>? repository = dbConnection.SyncStateEntityManager.RepositoryFor<Blob>();
        return repository != null ? await repository.Fetch().AnyContext() : new List<Blob>();
    }

    /// <summary>
    /// With no recorded successful sync, every blob counts as changed; otherwise only rows updated
    /// strictly after that moment are returned.
    /// </summary>
    private async Task<IList<Blob>> GetChangedBlobsSinceLastSync()
    {
        DateTime? lastSyncDate = await _userService.GetLastSuccessfulSyncDate().AnyContext();
        if (!lastSyncDate.HasValue)
        {
            return await GetBlobs().AnyContext();
        }
        var dbConnection = await _userService.GetUserConnection().AnyContext();
        DateTime lastSyncDateUtc = ConvertLastSyncInLocalTimeToUtcForEqualComparing(lastSyncDate.Value);
        ISyncStateEntityRepository<Blob> repository = dbConnection.SyncStateEntityManager.RepositoryFor<Blob>();
        return await
            repository
                .Query()
                .Where(it => it.UpdatedAt > lastSyncDateUtc)
                .Fetch().AnyContext();
    }

    /// <summary>
    /// Whatever Kind the stored date has, it is treated as local time before conversion; for
    /// example, 10:00 on a UTC+2 device becomes 08:00 UTC, which matches the UTC UpdatedAt values
    /// written by Save.
    /// </summary>
    private static DateTime ConvertLastSyncInLocalTimeToUtcForEqualComparing(DateTime lastSyncDate)
    {
        return DateTime.SpecifyKind(lastSyncDate, DateTimeKind.Local).ToUniversalTime();
    }

    /// <summary>
    /// Identities whose BlobId is null, empty or has no matching row are skipped, so the result can
    /// be shorter than the identity list; lookups run one after another.
    /// </summary>
    private async Task<IList<Blob>> GetBlobUploadEntityBlobs()
    {
        List<Blob> blobs = new List<Blob>();
        IList<BlobUploadIdentity> blobUploadIdentities = await _blobUploadIdentityManager.GetBlobUploadEntities();
        foreach (BlobUploadIdentity identity in blobUploadIdentities)
        {
            Blob? blob = await GetBlobForId(identity.BlobId);
            if (blob != null)
            {
                blobs.Add(blob);
            }
        }

        return blobs;
    }

    /// <summary>
    /// Opens the local file named by the blob's Guid for reading; the caller owns the stream. When
    /// the file is missing, the error is logged and null is returned despite the non-nullable
    /// return type.
    /// </summary>
    public async Task<Stream> GetStreamForBlob(IBlob blob)
    {
        var blobLocation = await _pathService.GetPath().AnyContext();
        try
        {
            string blobFile = Path.Combine(blobLocation, blob.Id.ToString());
            return File.OpenRead(blobFile);
        }
        catch (FileNotFoundException e)
        {
            Prinonor.Common.Debugging.Logger.Error($"Could not load Blob {blob}! {e}");
        }

        return null!;
    }

    /// <summary>
    /// A null or empty Guid returns null without opening a database connection.
    /// </summary>
    public async Task<Blob?> GetBlobForId(Guid? id)
    {
        if (id is null || id == Guid.Empty)
        {
            return null;
        }
        var uuid = (Guid)id;
        var connection = await _userService.GetUserConnection().AnyContext();
        var repo = connection.SyncStateEntityManager.RepositoryFor<Blob>();
        return await repo.FetchOne(blob => blob.Id.Equals(uuid)).AnyContext();
    }

    /// <summary>
    /// Both timestamps are taken in UTC at insert time. A saved row is therefore newer than any
    /// earlier successful sync and is included in the next changed-blob query.
    /// </summary>
    public async Task Save(Guid id, string checksum, string mimetype, long size)
    {
        Blob blob = new Blob
        {
            Id = id,
            Checksum = checksum,
            CreatedAt = DateTime.UtcNow,
            UpdatedAt = DateTime.UtcNow,
            Mimetype = mimetype,
            Size = size
        };
        var connection = await _userService.GetUserConnection().AnyContext();
        var repo = connection.SyncStateEntityManager.RepositoryFor<Blob>();
        await repo.Insert(blob).AnyContext();
    }

    /// <summary>
    /// When no row matches, the method reports an error to Sentry and returns without throwing.
    /// </summary>
    public async Task Delete(Guid id)
    {
        var connection = await _userService.GetUserConnection().AnyContext();
        var repo = connection.SyncStateEntityManager.RepositoryFor<Blob>();
        var blob = await repo.FetchOne(o => o.Id == id).AnyContext();
        if (blob != null)
            await repo.Delete(blob).AnyContext();
        else
            SentrySdk.CaptureMessage($"Can't delete Blob for ID {id}!", SentryLevel.Error);
    }

    public async Task<IBlob?> GetBlob(Guid? blobId)
    {
        return await GetBlobForId(blobId).AnyContext();
    }

    /// <summary>
    /// Lists the IDs of blob files present on disk by parsing each file name in the folder as a
    /// Guid; any file whose name is not a Guid makes Guid.Parse throw.
    /// </summary>
    public async Task<List<Guid>> GetAllBlobs()
    {
        var blobLocation = await _pathService.GetPath().AnyContext();
        var blobs = Directory.GetFiles(blobLocation);
        return blobs.Select(Path.GetFileName).Select(Guid.Parse).ToList();
    }

    /// <summary>
    /// Returns the full local file path by opening the blob's file and reading the FileStream's
    /// Name. The stream is disposed straight away, and a missing row or missing file yields an
    /// empty string.
    /// </summary>
    public async Task<string> GetImagePathFromBlobId(Guid id)
    {
        var blob = await GetBlob(id);
        if (blob == null) return string.Empty;
        var blobStream = await GetStreamForBlob(blob);
        var name = blobStream is FileStream stream ? stream.Name : string.Empty;
        blobStream?.Dispose();
        return name;
    }

    /// <summary>
    /// Returns an empty string when no Blob row exists for the ID.
    /// </summary>
    public async Task<string> GetBlobMimeType(Guid blobId)
    {
        var blob = await GetBlob(blobId);
        if (blob == null) return string.Empty;
        return blob.Mimetype;
    }
}
