/*
 * Fans each message out to every ILogger the dependency resolver returns; the string overload
 * wraps text and severity, defaulting to Info, into a LogMessage.
 */
using MvaAppShared;
using MvaAppShared.Logging;
using System.Collections.Generic;
using DorsaTo.DependencyInjection;

namespace DorsaTo.Logger
{
    public class LoggerService : ILoggerService
    {
        private readonly ITaskService _taskService;

        public LoggerService(ITaskService taskService)
        {
            _taskService = taskService;
        }

        public void Log(string message, MessageSeverity severity = MessageSeverity.Info)
        {
            Log(new LogMessage(message, severity));
        }

        public void Log(LogMessage message)
        {
            DependencyResolver dependencyResolver = DependencyResolver.GetInstance();
            foreach (ILogger logger in dependencyResolver.Get<IEnumerable<ILogger>>())
            {
                // Not awaited, so Log returns without waiting for any logger to finish.
                logger.LogAsync(message);
            }
        }
    }
}
