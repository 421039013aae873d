/*
 * Log severities in ascending order, with INFO as 0.
 */
namespace Interfaces.Logging
{
    public enum LogLevel
    {
        INFO,
        WARN,
        ERROR
    }
}
