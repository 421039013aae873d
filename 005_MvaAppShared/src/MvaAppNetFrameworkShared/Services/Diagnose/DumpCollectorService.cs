/*
 * Gathers diagnostic dumps. Each injected collector writes into its own subfolder of a new temp
 * folder with a random name; the folder is then zipped to the requested path and deleted. The work
 * runs through the task service, so the caller gets a Task back. A failing collector is only
 * logged, but errors from creating, zipping or deleting the folder propagate out of the task body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors;
using MvaAppShared;
using MvaAppShared.Logging;

namespace MvaAppNetFrameworkShared.Services.Diagnose
{
    public class DumpCollectorService : IDumpCollectorService
    {
        #region Private members

        private readonly IDumpCollector[] _dumpCollectors;
        private readonly IZipService _zipService;
        private readonly IFileService _fileService;
        private readonly ITaskService _taskService;
        private readonly ILoggerService _loggerService;

        #endregion

        #region Constructors

        public DumpCollectorService(IEnumerable<IDumpCollector> dumpCollectors, IZipService zipService, IFileService fileService,
            ITaskService taskService, ILoggerService loggerService)
        {
            // The injected collection is lazy and would build new collectors on every enumeration.
            _dumpCollectors = dumpCollectors.ToArray();
            _zipService = zipService;
            _fileService = fileService;
            _taskService = taskService;
            _loggerService = loggerService;
        }

        #endregion

        #region IDumpCollectorService members

        /// <summary>
        /// Names are listed in injection order, which is also the order in which the collectors
        /// run.
        /// </summary>
        public IEnumerable<string> DumpCollectorsNames => _dumpCollectors.Select(x => x.Name).ToArray();

        public Task CollectDumpsAsync(string zipFilePath)
        {
            return _taskService.Run(() =>
            {
                // A random name under the temp path makes it unlikely that separate dump runs
                // share a folder.
                var directoryPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                _fileService.CreateDirectory(directoryPath);
                try
                {
                    foreach (var dumpCollector in _dumpCollectors)
                    {
                        // Each collector writes into its own folder; one that fails is logged and
                        // the others go on.
                        try
                        {
                            dumpCollector.Collect(Path.Combine(directoryPath, dumpCollector.Name));
                        }
                        catch (Exception exception)
                        {
                            _loggerService.Log($"Dump collector {dumpCollector.Name} failed: {exception.Message}", MessageSeverity.Error);
                        }
                    }

                    // The zip is built even when every collector failed, holding whatever was
                    // written.
                    _zipService.ZipDirectory(directoryPath, zipFilePath);
                }
                finally
                {
                    // The temp folder is removed whether zipping succeeded or threw, so only the
                    // zip file remains.
                    _fileService.DeleteDirectory(directoryPath);
                }
            });
        }

        #endregion
    }
}
