/*
 * Keeps blob files as plain files in a Blobs folder beside the database. GetPath builds that
 * folder's path and creates the folder on every call. Save writes a memory stream's content to a
 * file, ReadFile loads a whole file into a new memory stream, and Delete removes one file. GetPath
 * and Delete do their work synchronously and return tasks that are already complete.
 */
using Prinonor.EntityModel.Synchronization.Services.BlobServices;
using Prinonor.EntityModel.Synchronization.Services.Database;
using TalroVia.Core.Shared.Contracts;

namespace TalroVia.Core.Shared.Services.Sync;

/// <summary>
/// Speichert, liest und löscht die Blob-Dateien im Blob-Ordner neben der Datenbank.
/// </summary>
public class SollalorBlobPathService : IBlobPathService, ISollalorBlobPathService
{
    private const string BlobFolderName = "Blobs";
    private readonly IDatabasePathService _databasePathService;

    public SollalorBlobPathService(IDatabasePathService databasePathService)
    {
        _databasePathService = databasePathService;
    }

    public Task<string> GetPath()
    {
        var path = Path.Combine(_databasePathService.GetDatabasePath(), BlobFolderName);
        Directory.CreateDirectory(path);
        return Task.FromResult(path);
    }

    public async Task Save(string folderPath, string fileName, MemoryStream stream)
    {
        Directory.CreateDirectory(folderPath);
        // ToArray copies the whole stream whatever its Position, so a stream that has already been
        // read to its end is still saved in full. A file with the same name is overwritten.
        await File.WriteAllBytesAsync(Path.Combine(folderPath, fileName), stream.ToArray()).AnyContext();
    }

    public async Task<MemoryStream> ReadFile(string filepath)
    {
        return new MemoryStream(await File.ReadAllBytesAsync(filepath).AnyContext());
    }

    public Task Delete(string folderPath, string fileName)
    {
        File.Delete(Path.Combine(folderPath, fileName));
        return Task.CompletedTask;
    }
}
