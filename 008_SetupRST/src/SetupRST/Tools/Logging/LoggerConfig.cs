using Interfaces.Logging;

namespace SetupRST.Tools.Logging
{
    /// <summary>
    /// Names are joined onto LogDirPath, so they must be plain file names.
    /// </summary>
    public class LoggerConfig : ILoggerConfig
    {
        //only log file name
        public string LogFileName { get; set; }
        //path to directory normally with dir name only
        public string LogDirPath { get; set; }
        //only log file name
        public string ArchiveFileName { get; set; }
        //works with number of bytes
        public long ArchiveAboveSize { get; set; }
    }
}
