/*
 * A synchronous logging entry point that takes text with a severity, Info by default, or a built
 * LogMessage.
 */
namespace MvaAppShared.Logging
{
    public interface ILoggerService
    {
        void Log(string message, MessageSeverity severity = MessageSeverity.Info);

        void Log(LogMessage message);
    }
}
