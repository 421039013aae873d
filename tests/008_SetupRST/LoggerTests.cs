/*
 * Exercises a Logger that writes into a fresh temporary directory with a 300-byte archive limit.
 * It checks the exact lines the logger writes, and that older lines move to the archive file once
 * the limit is passed while logging carries on. ReadLines is also used by the wizard tests to read
 * the wizard's log.
 */
using System.IO;
using System.Linq;
using SetupRST.Tools;
using SetupRST.Tools.Logging;
using SetupRST.Tools.SystemApi;
using Xunit;

namespace Pelravel.Tests.SetupRST
{
    public class LoggerTests
    {
        [Fact]
        public void WritesFormattedLinesArchivesPastTheLimitAndKeepsLogging()
        {
            var directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var fileSystem = new FileSystem();
            var config = new LoggerConfig
            {
                LogDirPath = directory, LogFileName = "setup.log", ArchiveFileName = "setup.old.log", ArchiveAboveSize = 300
            };
            var logPath = Path.Combine(directory, "setup.log");
            var archivePath = Path.Combine(directory, "setup.old.log");

            using(var logger = new Logger(config, new ObjectDecoder(), new LogEntryFormatter(new[] { LogOutputField.LEVEL, LogOutputField.MESSAGE }),
                fileSystem, path => new SecureDirectory(path, fileSystem)))
            {
                logger.Info("ids {value1}", new[] { 1, 2, 3 });
                logger.Warn("careful");
                Assert.Equal(directory, logger.LogPath);
                // The file starts with an empty line and then the logger's own start line. With
                // only LEVEL and MESSAGE configured, each field is followed by " | ". The int
                // array decodes as "1 2 3 ", so that line ends in "1 2 3  | ".
                Assert.Equal(new[] { "", "INFO | Logging initiated | ", "INFO | ids 1 2 3  | ", "WARN | careful | " }, ReadLines(logPath));
                Assert.False(File.Exists(archivePath));

                for(var i = 0; i < 20; ++i)
                {
                    logger.Error("line " + i);
                }

                var current = ReadLines(logPath);
                Assert.Contains("WARN | careful | ", ReadLines(archivePath));
                // After archiving, the new current file again opens with an empty line and the
                // start line.
                Assert.Equal("INFO | Logging initiated | ", current[1]);
                Assert.Equal("ERROR | line 19 | ", current.Last());
                // Twenty error lines of about 18 to 20 bytes each pass 300 bytes, so at least one
                // archive must have happened.
                Assert.True(new FileInfo(logPath).Length <= config.ArchiveAboveSize);
            }

            // Runs after the using block, so the logger has already been disposed.
            Directory.Delete(directory, true);
        }

        internal static string[] ReadLines(string path)
        {
            using(var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using(var reader = new StreamReader(stream))
            {
                // FileShare.ReadWrite lets the log be read while the logger still holds it.
                // Trailing newlines are trimmed first so no empty last entry appears, and '\r' is
                // stripped from each line so CRLF and LF files read the same.
                return reader.ReadToEnd().TrimEnd('\r', '\n').Split('\n').Select(line => line.TrimEnd('\r')).ToArray();
            }
        }
    }
}
