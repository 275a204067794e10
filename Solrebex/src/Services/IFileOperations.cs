/*
 * Contract for file work: saving streamed or string content, reading, checking, copying,
 * broadcasting, deleting, locating personal and camera folders, browsing and listing files. Saving
 * from a stream and reading are asynchronous and return Tasks.
 */
using System.Threading.Tasks;
using Solrebex.Shared;

namespace Solrebex.Services
{
    /// <summary>
    /// Selects how GetFiles compares file names with its key: every file, a prefix match or a
    /// substring match.
    /// </summary>
    public enum FILENAME_FILTER { All, StartWith, Contains };

    public interface IFileOperations
    {
        Task<string> SaveFileFromStreamAsync(string url, string directory, string filename, bool sendBroadcast = true);

        void SaveStringToFile(string filename, string content);
        Task<string> ReadFile(string filename);
        bool IsExist(string file, string dir = null);

        FileContent ReadFileAsStream(string filepath);
        bool Copy(string src, string dest, bool overwrite = false);
        void BroadCastFile(string resultPath);
        void DeleteDirectory(string dir);

        string GetPersonalDirectory();
        string GetCameraDirectory();

        string BrowseFile();

        string[] GetFiles(string dir, string key = null, FILENAME_FILTER filter = FILENAME_FILTER.All);
    }
}
