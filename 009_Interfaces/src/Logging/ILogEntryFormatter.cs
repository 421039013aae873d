/*
 * Turns a message and its level into one formatted log entry.
 */
namespace Interfaces.Logging
{
    public interface ILogEntryFormatter
    {
        string Format(string message, LogLevel level);
    }
}
