namespace MvaAppNetFrameworkShared.Services
{
    public interface IFileService
    {
        bool DirectoryExists(string path);

        bool FileExists(string path);

        void CreateDirectory(string path);

        /// <summary>
        /// Deletes the folder with its contents.
        /// </summary>
        void DeleteDirectory(string path);

        string ReadAllText(string path);

        /// <summary>
        /// Creates the file's folder when it does not exist and overwrites the file.
        /// </summary>
        void WriteAllText(string path, string contents);

        void CopyFile(string sourcePath, string destinationPath);

        /// <summary>
        /// Copies the folder with its subfolders, overwriting files that exist.
        /// </summary>
        void CopyDirectory(string sourcePath, string destinationPath);
    }
}
