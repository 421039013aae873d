/*
 * Checks that the file logger writes each message as its string form plus CRLF, in call order, by
 * pointing a minimal subclass at a fresh temporary file.
 */
using System;
using System.IO;
using MvaAppShared;
using MvaAppShared.Logging;
using Xunit;

namespace Pelravel.Tests.MvaAppShared
{
    public class FileLoggerBaseTests
    {
        class TempFileLogger : FileLoggerBase
        {
            /// <summary>
            /// GetTempFileName creates the file empty, so the expected text holds only the two
            /// logged lines.
            /// </summary>
            public string Path = System.IO.Path.GetTempFileName();
            public TempFileLogger() : base(new TaskService()) { }
            protected override string _filePath { get { return Path; } }
        }

        [Fact]
        public void AppendsOneCrLfLineAMessage()
        {
            var logger = new TempFileLogger();
            var first = new LogMessage("one", MessageSeverity.Info);
            var second = new LogMessage("two", MessageSeverity.Error);
            logger.LogAsync(first).Wait();
            logger.LogAsync(second).Wait();
            Assert.Equal(first + "\r\n" + second + "\r\n", File.ReadAllText(logger.Path));
            File.Delete(logger.Path);
        }
    }
}
