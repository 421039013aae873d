/*
 * Subclasses supply the key, value name, display name and logs folder through the constructor. In
 * return they get enable, disable and a status read over that single value.
 */
using Microsoft.Win32;

namespace MvaAppNetFrameworkShared.Services.Logging
{
    /// <summary>
    /// A logger switched by a DWORD value (1/0) under HKLM.
    /// </summary>
    public abstract class RegistryLogsHandlerBase : ILogsHandler
    {
        #region Private members

        private readonly IRegistryService _registryService;
        private readonly string _keyPath;
        private readonly string _valueName;

        #endregion

        #region Constructors

        protected RegistryLogsHandlerBase(IRegistryService registryService, string keyPath, string valueName, string loggerName, string logsDirectoryPath)
        {
            _registryService = registryService;
            _keyPath = keyPath;
            _valueName = valueName;
            LoggerName = loggerName;
            LogsDirectoryPath = logsDirectoryPath;
        }

        #endregion

        #region ILogsHandler members

        public string LoggerName { get; private set; }

        /// <summary>
        /// A missing value or one of another type reads as disabled, as does any integer other than
        /// 1.
        /// </summary>
        public bool IsLoggingEnabled => _registryService.GetValue(RegistryHive.LocalMachine, _keyPath, _valueName) as int? == 1;

        public string LogsDirectoryPath { get; private set; }

        public void EnableLogging() => setLogging(true);

        public void DisableLogging() => setLogging(false);

        #endregion

        #region Private methods

        private void setLogging(bool enabled)
        {
            // SetValue creates the key if needed, so enabling works on a machine where the key was
            // never written.
            _registryService.SetValue(RegistryHive.LocalMachine, _keyPath, _valueName, enabled ? 1 : 0, RegistryValueKind.DWord);
        }

        #endregion
    }
}
