/*
 * Contract for saving a stream to a local file and for opening a PDF folder.
 */
namespace TalroVia.Core.Shared.Contracts;
public interface IFileService
{
    public Task<string> SaveLocal(Stream stream, string filename, string ending, bool openFolder);

    public Task OpenPdfFolder(string path);
}
