/*
 * Logging at three levels, with optional object or exception detail; ChangeConfig replaces the
 * settings, and LogPath reports where entries go.
 */
using System;

namespace Interfaces.Logging
{
    public interface ILogger
    {
        string LogPath { get; }

        void Info(string message, object obj);

        void Info(string message);

        void Warn(string message);

        void Warn(string message, object obj);

        void Warn(Exception exception, string message);

        void Error(string message);

        void Error(Exception exception);

        void Error(Exception exception, string message);

        void ChangeConfig(ILoggerConfig config);
    }
}
