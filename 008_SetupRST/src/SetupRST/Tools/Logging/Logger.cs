/*
 * Writes formatted log lines to a file and rolls the file into a single archive file when the next
 * line would pass the configured size. The constructor and ChangeConfig both open the file through
 * SetupLogWriter. Every write, archive and writer swap runs under _writerLock, so these do not
 * interleave. Logging failures are reported to the Windows event log and the writer is reopened
 * instead of throwing to the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Interfaces.Core;
using Interfaces.Core.SystemApi;
using Interfaces.Logging;
using Interfaces.Utils;
using SetupRST.Tools;

namespace SetupRST.Tools.Logging
{
    public class Logger : ILogger, IDisposable
    {
        private readonly IFileSystem _fileSystem;
        private readonly ILogEntryFormatter _formatter;
        private readonly IObjectDecoder _objectDecoder;

        private readonly Func<string, ISecureDirectory> _secureDirectoryCreator;

        private ILoggerConfig _config;

        private bool _disposed;
        private StreamWriter _logWriter;

        /// <summary>
        /// Guards _logWriter and _config; SetupLogWriter and TryToArchive replace the writer and
        /// run only while this lock is held or from the constructor.
        /// </summary>
        private object _writerLock = new object();

        /// <summary>
        /// Set from the secure directory for LogDirPath, while the file itself is opened at
        /// LogDirPath combined with LogFileName.
        /// </summary>
        public string LogPath { get; private set; }

        public Logger(
            ILoggerConfig config,
            IObjectDecoder objectDecoder,
            ILogEntryFormatter formatter,
            IFileSystem fileSystem,
            Func<string, ISecureDirectory> secureDirectoryCreator)
        {
            _config = config;
            _config.ThrowOnNull(nameof(config));
            _objectDecoder = objectDecoder;
            _objectDecoder.ThrowOnNull(nameof(objectDecoder));
            _formatter = formatter;
            _formatter.ThrowOnNull(nameof(formatter));
            _fileSystem = fileSystem;
            _fileSystem.ThrowOnNull(nameof(fileSystem));
            _secureDirectoryCreator = secureDirectoryCreator;
            _secureDirectoryCreator.ThrowOnNull(nameof(secureDirectoryCreator));

            // Opens the file immediately, so construction fails if the log file cannot be
            // prepared.
            SetupLogWriter();
        }

        public void ChangeConfig(ILoggerConfig config)
        {
            lock(_writerLock)
            {
                // Swapping the config and reopening under the lock keeps any Log call from writing
                // to the old writer mid-swap.
                _config = config;
                SetupLogWriter();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Error(string message)
        {
            Log(message, LogLevel.ERROR);
        }

        public void Error(Exception exception)
        {
            Log(exception.ToString(), LogLevel.ERROR);
        }

        /// <summary>
        /// The exception text comes first, then a line break, then the message.
        /// </summary>
        public void Error(Exception exception, string message)
        {
            Log(exception.ToString() + " " + Environment.NewLine + " " + message, LogLevel.ERROR);
        }

        public void Info(string message)
        {
            Log(message, LogLevel.INFO);
        }

        public void Info(string message, object obj)
        {
            Log(message, LogLevel.INFO, obj);
        }

        public void Warn(string message)
        {
            Log(message, LogLevel.WARN);
        }

        public void Warn(string message, object obj)
        {
            Log(message, LogLevel.WARN, obj);
        }

        public void Warn(Exception exception, string message)
        {
            Log(exception.ToString() + " " + Environment.NewLine + " " + message, LogLevel.WARN);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Calls to Dispose after the first do nothing.
            if(_disposed)
            {
                return;
            }

            if(disposing)
            {
                _logWriter?.Dispose();
            }

            _disposed = true;
        }

        private void Log(string message, LogLevel level)
        {
            try
            {
                lock(_writerLock)
                {
                    message = _formatter.Format(message, level);
                    // Example: with ArchiveAboveSize 1000, a 980-byte file and a 30-byte formatted
                    // line, 1010 > 1000, so the file is archived first and the line goes into the
                    // new file.
                    if((_logWriter.BaseStream.Length + _logWriter.Encoding.GetByteCount(message))
                       > _config.ArchiveAboveSize)
                    {
                        // If archiving fails, the message is dropped rather than written to the
                        // full file.
                        if(TryToArchive())
                        {
                            _logWriter.WriteLine(message);
                        }
                    }
                    else
                    {
                        _logWriter.WriteLine(message);
                    }
                }
            }
            catch(Exception ex)
            {
                // Reports through the Windows event log with source SetupRST, then reopens the
                // writer so the next call can log again; the failed message is not retried.
                EventLog.WriteEntry(
                    "SetupRST",
                    string.Format("Error while logging, message {0}, level {1} : {2} {3}", message, level, Environment.NewLine, ex.ToString()),
                    EventLogEntryType.Warning);

                lock(_writerLock)
                {
                    SetupLogWriter();
                }
            }
        }

        private void Log(string message, LogLevel level, object obj)
        {
            // The object is decoded only when the {value1} placeholder is present, and every
            // occurrence is replaced with the same text.
            if(message.Contains("{value1}"))
            {
                message = message.Replace("{value1}", _objectDecoder.DecodeObjData(obj));
            }

            Log(message, level);
        }

        private void SetupLogWriter()
        {
            // Closing the previous writer first releases the file before it is reopened, which
            // TryToArchive and ChangeConfig rely on.
            if (ObjectExtensions.IsNotNull(_logWriter))
            {
                _logWriter.Flush();
                _logWriter.Close();
                _logWriter = null;
            }

            LogPath = _secureDirectoryCreator(_config.LogDirPath).SecurePath;
            var logFilePath = _fileSystem.Path.Combine(_config.LogDirPath, _config.LogFileName);
            // A symlink at the log path is removed so that the stream opens a regular file there.
            _fileSystem.DeleteIfSymlink(logFilePath);
            // Append keeps earlier entries across restarts, and FileShare.Read lets other
            // processes read the log while it is open.
            var log = _fileSystem.File.OpenStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
            _logWriter = new StreamWriter(log);
            // AutoFlush keeps BaseStream.Length current after every line, and the size check in
            // Log depends on that.
            _logWriter.AutoFlush = true;
            // The blank line separates sessions in the appended file.
            _logWriter.WriteLine();

            // Called while already inside the lock except from the constructor; Monitor is
            // reentrant, so this does not deadlock.
            Log("Logging initiated", LogLevel.INFO);
        }

        private bool TryToArchive()
        {
            try
            {
                var logFilePath = _fileSystem.Path.Combine(_config.LogDirPath, _config.LogFileName);
                var archivedLogFilePath = _fileSystem.Path.Combine(_config.LogDirPath, _config.ArchiveFileName);
                _logWriter.Flush();
                _logWriter.Close();
                _logWriter = null;
                // Copy overwrites any earlier archive, so only one archived file is kept; the live
                // file is then deleted and recreated by SetupLogWriter.
                _fileSystem.File.Copy(logFilePath, archivedLogFilePath, true);
                _fileSystem.File.Delete(logFilePath);
                SetupLogWriter();
            }
            catch
            {
                // Any failure, including one while copying or reopening, is reported to Log as
                // false.
                return false;
            }

            return true;
        }
    }
}
