/*
 * An immutable log entry holding its text, its severity and its creation time, with a fixed
 * one-line text form.
 */
using System;

namespace MvaAppShared.Logging
{
    public sealed class LogMessage
    {
        #region Public properties

        public string Message { get; private set; }

        public MessageSeverity Severity { get; private set; }

        public DateTime Timestamp { get; private set; }

        #endregion

        #region Constructors

        public LogMessage(string message, MessageSeverity severity)
        {
            Message = message;
            Severity = severity;
            // Stamped when the message is built, so an entry queued for a later write keeps its
            // creation time.
            Timestamp = DateTime.Now;
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            // Year, month and day are separated by colons, and the time carries milliseconds.
            return $"[{Timestamp:yyyy:MM:dd HH:mm:ss.fff}] :: {Severity} -- {Message}";
        }

        #endregion
    }
}
