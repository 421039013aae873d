namespace MvaAppNetFrameworkShared.Services.Logging
{
    public interface ILogsHandler
    {
        string LoggerName { get; }

        /// <summary>
        /// Read from the registry on every call.
        /// </summary>
        bool IsLoggingEnabled { get; }

        string LogsDirectoryPath { get; }

        void EnableLogging();

        void DisableLogging();
    }
}
