/*
 * Checks that LogWriter writes each line with a timestamp and a tag, and that CleanLog trims the
 * file to its newest lines.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using LogWriter_GALVOVIK;
using Xunit;

namespace Pelravel.Tests.NBSupport
{
    public class LogWriterTests
    {
        [Fact]
        public void WritesTimedLinesWithItsTagAndTrimsToTheNewest()
        {
            // A fresh GUID directory keeps runs apart; the writer is expected to create it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "x.log");
            var writer = new LogWriter();
            // Only the first call gives a path, and later calls without one must append to the
            // same file.
            writer.WriteLine("first", path);
            for (int i = 0; i < 4; i++)
                writer.WriteLine("line " + i);

            string[] lines = File.ReadAllLines(path);
            Assert.Equal(5, lines.Length);
            Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} \[NBSupport:[^:]+:first$"), lines[0]);

            writer.CleanLog(2);
            lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(":line 3", lines[1]);
            // Cleanup runs only when every assertion passes.
            Directory.Delete(Path.GetDirectoryName(path), true);
        }
    }
}
