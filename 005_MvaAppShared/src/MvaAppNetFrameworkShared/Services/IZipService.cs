namespace MvaAppNetFrameworkShared.Services
{
    public interface IZipService
    {
        /// <summary>
        /// Zips the folder's contents into a new file; an existing file is replaced.
        /// </summary>
        void ZipDirectory(string sourceDirectoryPath, string zipFilePath);
    }
}
