/*
 * Puts file-system access behind interfaces: IFileSystem bundles directory, file and path
 * operations, plus DeleteIfSymlink for a single path. Most members take the same arguments as the
 * static System.IO Directory, File and Path members of the same name. ExtractFromZip takes an
 * archive file name and a destination path.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Interfaces.Core.SystemApi
{
    public interface IFileSystem
    {
        IDirectory Directory { get; }
        IFile File { get; }

        IPath Path { get; }

        void DeleteIfSymlink(string filePath);
    }



    public interface IDirectory
    {
        DirectoryInfo CreateDirectory(string path);

        /// <summary>
        /// This overload applies the given DirectorySecurity access rules as the directory is
        /// created.
        /// </summary>
        DirectoryInfo CreateDirectory(string directoryPath, DirectorySecurity directorySecurity);

        void Delete(string path, bool recursive);

        bool Exists(string path);

        void SetAccessControl(string dir, DirectorySecurity directorySecurity);
    }

    /// <summary>
    /// Only existence and attributes are exposed, and both match the FileInfo properties of the
    /// same name.
    /// </summary>
    public interface IFileInfo
    {
        bool Exists { get; }
        FileAttributes Attributes { get; set; }
    }

    public interface IFile
    {
        void Copy(string sourceFileName, string destFileName, bool overwrite);

        void Delete(string path);

        bool Exists(string path);

        string[] ReadAllLines(string path);

        void ExtractFromZip(string archiverFileName, string destinationPath);

        Stream OpenStream(string path, FileMode mode, FileAccess access, FileShare share);
    }

    public interface IPath
    {
        string Combine(params string[] paths);
        string GetDirectoryName(string path);
        string GetTempPath();
        string GetPathRoot(string path);
        string GetRandomFileName();
        string GetFullPath(string path);
        string GetFileName(string path);
        string GetFileNameWithoutExtension(string path);
    }
}
