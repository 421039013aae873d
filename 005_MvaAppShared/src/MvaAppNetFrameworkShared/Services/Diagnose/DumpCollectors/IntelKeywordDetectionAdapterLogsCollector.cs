/*
 * Records whether logging is enabled for the keyword detector adapter, and copies its logs
 * directory into the output folder under the directory's own name.
 */
using MvaAppNetFrameworkShared.Services.Logging;

namespace MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors
{
    public class IntelKeywordDetectionAdapterLogsCollector : DumpCollectorBase
    {
        private readonly IIntelKeywordDetectorAdapterHandler _intelKeywordDetectorAdapterHandler;

        public IntelKeywordDetectionAdapterLogsCollector(IFileService fileService, IIntelKeywordDetectorAdapterHandler intelKeywordDetectorAdapterHandler)
            : base(fileService)
        {
            _intelKeywordDetectorAdapterHandler = intelKeywordDetectorAdapterHandler;
        }

        public override string Name => "Intel Keyword Detector Adapter logs";

        public override void Collect(string outputDirectoryPath)
        {
            writeFile(outputDirectoryPath, "LoggingEnabled.txt", $"Logging enabled: {_intelKeywordDetectorAdapterHandler.IsLoggingEnabled}");
            // The copy is attempted even when logging is disabled, so logs left from earlier runs
            // still reach the dump. A missing directory is skipped.
            copyIfExists(_intelKeywordDetectorAdapterHandler.LogsDirectoryPath, outputDirectoryPath);
        }
    }
}
