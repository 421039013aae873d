/*
 * Base class for dump collectors. It holds the file service and provides helpers to write a text
 * file, copy a file or folder when it exists, and format the status of a Windows service. Derived
 * collectors supply Name and Collect.
 */
using System.IO;
using MvaAppNetFrameworkShared.Services.WindowsServices;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public abstract class DumpCollectorBase : IDumpCollector
    {
        protected readonly IFileService _fileService;

        protected DumpCollectorBase(IFileService fileService)
        {
            _fileService = fileService;
        }

        public abstract string Name { get; }

        public abstract void Collect(string outputDirectoryPath);

        protected void writeFile(string outputDirectoryPath, string fileName, string contents) =>
            _fileService.WriteAllText(Path.Combine(outputDirectoryPath, fileName), contents);

        /// <summary>
        /// Copies the file or folder into the output folder under its own name, if it exists.
        /// </summary>
        protected void copyIfExists(string path, string outputDirectoryPath)
        {
            var destinationPath = Path.Combine(outputDirectoryPath, Path.GetFileName(path));
            if (_fileService.DirectoryExists(path))
            {
                _fileService.CopyDirectory(path, destinationPath);
            }
            else if (_fileService.FileExists(path))
            {
                // Only the file branch creates the output folder first; the folder branch leaves
                // creating destinationPath to CopyDirectory. When the path is neither a folder nor
                // a file, nothing is written and no folder is created.
                _fileService.CreateDirectory(outputDirectoryPath);
                _fileService.CopyFile(path, destinationPath);
            }
        }

        /// <summary>
        /// Service is read only when IsServiceAvailable is true, so an absent service gives "name:
        /// not available" without touching Service.
        /// </summary>
        protected static string getServiceStatusText(IWindowsServiceHandler windowsServiceHandler) =>
            windowsServiceHandler.IsServiceAvailable
                ? $"{windowsServiceHandler.ServiceFriendlyName} ({windowsServiceHandler.Service.ServiceName}): {windowsServiceHandler.Service.Status}"
                : $"{windowsServiceHandler.ServiceFriendlyName}: not available";
    }
}
