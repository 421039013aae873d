/*
 * Supplies the shared file logger base with its target: DorsaToLog.log in the application's base
 * directory.
 */
using System;
using System.IO;
using MvaAppShared;
using MvaAppShared.Logging;

namespace DorsaTo.Logger
{
    public class FileLogger : FileLoggerBase
    {
        protected override string _filePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DorsaToLog.log");

        public FileLogger(ITaskService taskService) : base(taskService)
        {
        }
    }
}
