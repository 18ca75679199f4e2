/*
 * Saves streams into a dated folder under Downloads and copies blobs into the app's temporary
 * folder. GetStorageFolder picks the target: it tries to create a folder named after today's date
 * and remembers it through a FutureAccessList token in LocalSettings. If that fails, it reuses the
 * folder behind a saved token, or else falls back to the app's local folder. SaveLocal and
 * OpenPdfFolder both get their folder through it, while CopyBlobToTempFolderAndGetPath clears
 * earlier tmp_ files before writing a new, uniquely named copy.
 */
using TalroVia.Core.Shared.Contracts;
using Prinonor.Common.Debugging;
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Streams;
using Windows.System;


namespace TalroVia.WinUI.Services;

public class FileService : IFileService
{
    public async Task OpenPdfFolder(string path)
    {
        // Opens whichever folder GetStorageFolder resolves: a new dated folder, a previously saved
        // one, or the local folder.
        StorageFolder folder = await GetStorageFolder();
        await Launcher.LaunchFolderAsync(folder);
    }

    private async Task<StorageFolder> GetStorageFolder()
    {
        StorageFolder folder = null;

        // Any exception here, whether from creating the folder or from storing its token, switches
        // to the fallback branch below.
        try
        {
            // Create a new folder in the current location
            folder = await DownloadsFolder.CreateFolderAsync(DateTime.Now.ToString("yyyy-MM-dd"));

            // Add the folder to the FutureAccessList so it can be retrieved in the future
            // We also get back a token representing the folder that we can store in settings
            // and used to retrieve the folder in the future
            var faToken = StorageApplicationPermissions.FutureAccessList.Add(folder);

            ApplicationData.Current.LocalSettings.Values["folderToken"] = faToken;
        }
        catch (Exception ex)
        {
            Logger.Error(ex.ToString());

            // Check settings to see if we saved a token
            if (ApplicationData.Current.LocalSettings.Values["folderToken"] != null)
            {
                string faToken = ApplicationData.Current.LocalSettings.Values["folderToken"].ToString();

                // Get the folder from the token
                folder = await StorageApplicationPermissions.FutureAccessList.GetFolderAsync(faToken);
            }
            else
            {
                if (folder == null)
                    folder = ApplicationData.Current.LocalFolder;
            }
        }

        return folder;
    }

    public async Task<string> SaveLocal(Stream stream, string filename, string ending, bool openFolder)
    {
        // Normalises the extension so that "pdf" and ".pdf" both give "report.pdf" for the
        // filename report.
        if (ending[0] != '.')
        { ending = "." + ending; }

        IRandomAccessStream IRARandomAccessStream = null;
        StorageFile file = null;

        var localFolder = await GetStorageFolder();
        do
        {
            try
            {
                // ReplaceExisting overwrites a file with the same name. If that throws, the retry
                // asks for a unique name so the save can still go ahead.
                file = await localFolder.CreateFileAsync(filename + ending, CreationCollisionOption.ReplaceExisting);
            }
            catch (Exception ex)
            {
                file = await localFolder.CreateFileAsync(filename + ending, CreationCollisionOption.GenerateUniqueName);
                Logger.Error(ex.ToString());
            }
        } while (file == null);

        do
        {
            try
            {
                IRARandomAccessStream = await file.OpenAsync(FileAccessMode.ReadWrite);
            }
            catch (Exception ex)
            {
                file = await localFolder.CreateFileAsync(filename + ending, CreationCollisionOption.GenerateUniqueName);
                Logger.Error(ex.ToString());
                // If the file cannot be opened for writing, the caller gets an empty string
                // instead of a path.
                return "";
            }
        } while (IRARandomAccessStream == null);

        Stream outstream = IRARandomAccessStream.AsStreamForWrite();
        outstream.SetLength(0); // needed when new file is smaller than old file (else old content would be still at end of file)

        // The source must be a MemoryStream, because its whole buffer is taken with ToArray and
        // written in one call.
        outstream.Write((stream as MemoryStream).ToArray(), 0, (int)stream.Length);
        outstream.Flush();
        outstream.Dispose();

        IRARandomAccessStream.Dispose();

        if (openFolder)
        {
            try
            {
                // A failure to open the folder window is ignored, so a successful save still
                // returns its path.
                await Launcher.LaunchFolderAsync(localFolder);
            }
            catch (Exception)
            {
            }

        }

        return file.Path;
    }

    public string CopyBlobToTempFolderAndGetPath(string path, string mimetype)
    {
        string cachePath = ApplicationData.Current.TemporaryFolder.Path;

        // Earlier copies are removed before each new one so they do not pile up; copies that are
        // still open are left for a later call.
        DeleteOldTmpFilesIfExists(cachePath);

        string fileExtention = GetBlobFileExtention(mimetype);
        // For example, "image/png" gives tmp_<guid>.png inside the temporary folder.
        string fileName = GetRandomFileName(fileExtention);
        string filePath = Path.Combine(cachePath, fileName);

        File.Copy(path, filePath);

        return filePath;


    }

    private string GetBlobFileExtention(string mimeType)
    {
        string[] filetype = mimeType.Split('/');
        // Takes the subtype after the slash as the extension. A MIME type without a slash makes
        // this index throw IndexOutOfRangeException.
        string blobFileExtention = filetype[1];
        return blobFileExtention;
    }

    private string GetRandomFileName(string fileExtention)
    {
        var id = Guid.NewGuid();
        return "tmp_" + id.ToString() + "." + fileExtention;
    }

    private void DeleteOldTmpFilesIfExists(string folderPath)
    {
        string[] f = Directory.GetFiles(folderPath);
        if (f.Length > 0)
        {
            DirectoryInfo info = new DirectoryInfo(folderPath);

            // Only files with the tmp_ prefix are deleted, so other files in the temporary folder
            // are kept.
            var files = info.GetFiles("tmp_*");

            foreach (var fi in files)
            {
                try
                {
                    fi.Delete();
                }
                catch (IOException)
                {
                    // still opened by a viewer, it is deleted with a later copy
                }
            }
        }
    }
}
