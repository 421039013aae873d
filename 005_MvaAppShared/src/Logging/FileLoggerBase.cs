/*
 * Appends each log message as one line to a file whose path a subclass supplies. The write runs on
 * a task from the injected ITaskService.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace MvaAppShared.Logging
{
    public abstract class FileLoggerBase : ILogger
    {
        #region Protected members

        protected abstract string _filePath { get; }

        #endregion

        #region Private members

        /// <summary>
        /// Exclusive to this instance, so it orders appends only among calls on the same logger
        /// object.
        /// </summary>
        readonly ITaskService _taskService;
        readonly ReaderWriterLock _readerWriterLock;

        #endregion

        #region Constructors

        public FileLoggerBase(ITaskService taskService)
        {
            _taskService = taskService;
            _readerWriterLock = new ReaderWriterLock();
        }

        #endregion

        #region ILogger methods

        public Task LogAsync(LogMessage message)
        {
            return _taskService.Run(() =>
            {
                try
                {
                    // Waits at most 10000 ms for exclusive access before the append.
                    _readerWriterLock.AcquireWriterLock(10000);
                    // The CRLF keeps one entry per line. The text comes from LogMessage.ToString.
                    File.AppendAllText(_filePath, $"{message}\r\n");
                }
                finally
                {
                    _readerWriterLock.ReleaseWriterLock();
                }
            });
        }

        #endregion
    }
}
