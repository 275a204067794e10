/*
 * Gives the shared app code file access on Android through plain System.IO calls, and the assembly
 * attribute registers the class with the Xamarin.Forms DependencyService, which resolves it for
 * IFileOperations. The class holds no state, so its members can be called in any order. Most
 * members catch every exception and answer failure with null, an empty string, an empty array,
 * false or nothing at all, so callers check the result instead of catching. A download is written
 * to disk only after its whole body has arrived in memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Solrebex.Services;
using Solrebex.Shared;

[assembly: Xamarin.Forms.Dependency(typeof(Solrebex.Droid.FileOperations))]
namespace Solrebex.Droid
{
    /// <summary>
    /// The app's files on the device. Reads of a file that is not there yet give empty text, and
    /// no member throws: a failure gives an empty or false answer.
    /// </summary>
    public class FileOperations : IFileOperations
    {
        /// <summary>
        /// Gives back the full path of the saved file, or null when the download or the write
        /// fails, and replaces any file already at that path. If filename is rooted, Path.Combine
        /// keeps only filename, though directory is still created.
        /// </summary>
        public async Task<string> SaveFileFromStreamAsync(string url, string directory, string filename, bool sendBroadcast = true)
        {
            try
            {
                var path = Path.Combine(directory, filename);
                Directory.CreateDirectory(directory);
                using (var client = new HttpClient())
                    File.WriteAllBytes(path, await client.GetByteArrayAsync(url));
                // BroadCastFile is empty in this class, so the flag changes nothing here.
                if (sendBroadcast)
                    BroadCastFile(path);
                return path;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void SaveStringToFile(string filename, string content)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filename));
                File.WriteAllText(filename, content);
            }
            catch (Exception)
            {
            }
        }

        public async Task<string> ReadFile(string filename)
        {
            try
            {
                return File.Exists(filename) ? await File.ReadAllTextAsync(filename) : "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        public bool IsExist(string file, string dir = null) => File.Exists(dir == null ? file : Path.Combine(dir, file));

        public FileContent ReadFileAsStream(string filepath)
        {
            try
            {
                // StreamContent keeps the opened file until the content is disposed, so the caller
                // ends the read by disposing Content.
                return new FileContent { Content = new StreamContent(File.OpenRead(filepath)), FileName = Path.GetFileName(filepath) };
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool Copy(string src, string dest, bool overwrite = false)
        {
            try
            {
                // With overwrite false, an existing dest makes File.Copy throw, and that gives
                // false.
                File.Copy(src, dest, overwrite);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // The gallery is a plain folder here; there is no media scanner to tell.
        public void BroadCastFile(string resultPath) { }

        public void DeleteDirectory(string dir)
        {
            try
            {
                Directory.Delete(dir, true);
            }
            catch (Exception)
            {
            }
        }

        public string GetPersonalDirectory() => Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

        public string GetCameraDirectory() => Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create);

        // No file picker on this device.
        public string BrowseFile() => null;

        public string[] GetFiles(string dir, string key = null, FILENAME_FILTER filter = FILENAME_FILTER.All)
        {
            try
            {
                // Only top-level files are listed, as full paths. With key "IMG", StartWith keeps
                // "IMG_1.jpg" but not "a_IMG.jpg", while the other filter keeps both, and a null
                // key becomes "", which every name matches.
                return Directory.GetFiles(dir).Where(f =>
                    filter == FILENAME_FILTER.All ||
                    (filter == FILENAME_FILTER.StartWith ? Path.GetFileName(f).StartsWith(key ?? "") : Path.GetFileName(f).Contains(key ?? ""))).ToArray();
            }
            catch (Exception)
            {
                return new string[0];
            }
        }
    }
}
