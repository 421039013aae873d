/*
 * Implements IFileService by direct calls to System.IO. Writes create missing folders first,
 * copies overwrite existing files, and deletes and folder copies cover the whole subtree.
 */
using System.IO;

namespace MvaAppNetFrameworkShared.Services
{
    public class FileService : IFileService
    {
        #region IFileService members

        public bool DirectoryExists(string path) => Directory.Exists(path);

        public bool FileExists(string path) => File.Exists(path);

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        /// <summary>
        /// The true argument removes subfolders and files; without it a folder that is not empty
        /// makes Delete throw.
        /// </summary>
        public void DeleteDirectory(string path) => Directory.Delete(path, true);

        public string ReadAllText(string path) => File.ReadAllText(path);

        public void WriteAllText(string path, string contents)
        {
            // CreateDirectory does nothing when the folder exists. A path with no folder part
            // gives an empty directory name, which CreateDirectory rejects.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, contents);
        }

        public void CopyFile(string sourcePath, string destinationPath) => File.Copy(sourcePath, destinationPath, true);

        public void CopyDirectory(string sourcePath, string destinationPath)
        {
            Directory.CreateDirectory(destinationPath);
            foreach (var file in Directory.GetFiles(sourcePath))
            {
                File.Copy(file, Path.Combine(destinationPath, Path.GetFileName(file)), true);
            }

            foreach (var directory in Directory.GetDirectories(sourcePath))
            {
                // Recurses depth-first, recreating each subfolder under the destination with the
                // same name.
                CopyDirectory(directory, Path.Combine(destinationPath, Path.GetFileName(directory)));
            }
        }

        #endregion
    }
}
