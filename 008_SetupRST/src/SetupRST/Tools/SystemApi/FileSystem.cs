using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using Interfaces.Core.SystemApi;

namespace SetupRST.Tools.SystemApi
{
    /// <summary>
    /// IFileSystem over System.IO.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        /// <summary>
        /// Each property holds one wrapper for the object's lifetime; all of them are stateless
        /// pass-throughs to the static System.IO classes.
        /// </summary>
        public IDirectory Directory { get; } = new DirectoryApi();
        public IFile File { get; } = new FileApi();
        public IPath Path { get; } = new PathApi();

        /// <summary>
        /// FileInfo.Exists is false for a directory, so a directory link or junction is never
        /// deleted here, only a file-level reparse point.
        /// </summary>
        public void DeleteIfSymlink(string filePath)
        {
            IFileInfo info = new FileInfoApi(filePath);
            // Exists is checked first so that a missing path does nothing. ReparsePoint is set for
            // symbolic links but also for other reparse points, and those are deleted too.
            if(info.Exists && (info.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
            {
                // Deleting a link removes the link itself, not the file it points to.
                File.Delete(filePath);
            }
        }
    }

    public class DirectoryApi : IDirectory
    {
        public DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }

        public DirectoryInfo CreateDirectory(string directoryPath, DirectorySecurity directorySecurity)
        {
            return Directory.CreateDirectory(directoryPath, directorySecurity);
        }

        public void Delete(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }

        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        public void SetAccessControl(string dir, DirectorySecurity directorySecurity)
        {
            Directory.SetAccessControl(dir, directorySecurity);
        }
    }

    public class FileApi : IFile
    {
        public void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        public void Delete(string path)
        {
            File.Delete(path);
        }

        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        public string[] ReadAllLines(string path)
        {
            return File.ReadAllLines(path);
        }

        /// <summary>
        /// Replaces files that are already there, so a second extraction into a folder succeeds.
        /// </summary>
        public void ExtractFromZip(string archiverFileName, string destinationPath)
        {
            using(var archive = ZipFile.OpenRead(archiverFileName))
            {
                // Entries with an empty Name are folder entries (FullName ends in '/'). Folders
                // holding files are made by CreateDirectory below, so an empty folder in the
                // archive is not created.
                foreach(var entry in archive.Entries.Where(file => file.Name.Length > 0))
                {
                    var path = Path.Combine(destinationPath, entry.FullName);
                    // Creates every missing parent and does nothing for one that exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // true overwrites an existing file.
                    entry.ExtractToFile(path, true);
                }
            }
        }

        public Stream OpenStream(string path, FileMode mode, FileAccess access, FileShare share)
        {
            // The caller owns the returned stream and must dispose it.
            return new FileStream(path, mode, access, share);
        }
    }

    public class PathApi : IPath
    {
        public string Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        public string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        public string GetTempPath()
        {
            return Path.GetTempPath();
        }

        public string GetPathRoot(string path)
        {
            return Path.GetPathRoot(path);
        }

        public string GetRandomFileName()
        {
            return Path.GetRandomFileName();
        }

        public string GetFullPath(string path)
        {
            return Path.GetFullPath(path);
        }

        public string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }
    }

    public class FileInfoApi : IFileInfo
    {
        private readonly FileInfo _info;

        public FileInfoApi(string path)
        {
            _info = new FileInfo(path);
        }

        public bool Exists => _info.Exists;

        public FileAttributes Attributes
        {
            get => _info.Attributes;
            set => _info.Attributes = value;
        }
    }
}
