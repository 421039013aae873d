/*
 * Zips a directory to a file, deleting any existing file first because CreateFromDirectory does
 * not overwrite.
 */
using System.IO;
using System.IO.Compression;

namespace MvaAppNetFrameworkShared.Services
{
    public class ZipService : IZipService
    {
        public void ZipDirectory(string sourceDirectoryPath, string zipFilePath)
        {
            File.Delete(zipFilePath);
            ZipFile.CreateFromDirectory(sourceDirectoryPath, zipFilePath);
        }
    }
}
