/*
 * Log file location and archiving settings: directory, file name, archive name and the size
 * threshold for archiving.
 */
namespace Interfaces.Logging
{
    public interface ILoggerConfig
    {
        long ArchiveAboveSize { get; set; }
        string ArchiveFileName { get; set; }
        string LogDirPath { get; set; }
        string LogFileName { get; set; }
    }
}
