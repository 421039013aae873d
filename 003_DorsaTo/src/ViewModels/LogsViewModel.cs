/*
 * Backs the logging view for two loggers, the keyword-detector adapter logs and second-stage raw
 * dumps. It can turn each on or off, open its folder in Explorer and show its current state. Every
 * enable or disable first checks whether the handler already has the wanted state and stops if so.
 * The adapter path then needs the AAR service, changes the setting, restarts that service with a
 * 15-second limit and logs whether the state now matches. The dumps path changes the setting,
 * offers an OS restart and then checks. A loop polls both handlers every 100 ms to keep the two
 * status properties current.
 */
using MvaAppNetFrameworkShared.Services.Logging;
using MvaAppNetFrameworkShared.Services.WindowsServices;
using MvaAppNetFrameworkShared.Services;
using MvaAppShared;
using MvaAppShared.Logging;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    public class LogsViewModel :
        ViewModelBase,
        ILogsViewModel
    {
        #region Private fields 

        private readonly IAarServiceHandler _aarServiceHandler;
        private readonly IIntelKeywordDetectorAdapterHandler _intelKeywordDetectorAdapterHandler;
        private readonly ISecondStageDumpsHandler _secondStageDumpsHandler;
        private readonly IFileService _fileService;
        private readonly IProcessHandler _processHandler;
        private readonly ITaskService _taskService;
        private readonly IOsRestartService _osRestartService;

        /// <summary>
        /// These backing fields are written only by the polling loop, through the private setters.
        /// The commands change the handlers, never these fields.
        /// </summary>
        private bool _isIntelKeywordDetectorAdapterLogging;
        private bool _isSecondStageDumpsLogging;

        #endregion

        #region Constructors

        public LogsViewModel(
            ILoggerService loggerService,
            IAarServiceHandler aarServiceHandler,
            IIntelKeywordDetectorAdapterHandler intelKeywordDetectorAdapterHandler,
            ISecondStageDumpsHandler secondStageDumpsHandler,
            IFileService fileService,
            IProcessHandler processHandler,
            ITaskService taskService,
            IOsRestartService osRestartService)
            : base(
                  loggerService)
        {
            _aarServiceHandler = aarServiceHandler;
            _intelKeywordDetectorAdapterHandler = intelKeywordDetectorAdapterHandler;
            _secondStageDumpsHandler = secondStageDumpsHandler;
            _fileService = fileService;
            _processHandler = processHandler;
            _taskService = taskService;
            _osRestartService = osRestartService;

            // Commands are built before polling starts. IsUIEnabled is set last, which raises a
            // change for all properties at once.
            prepareCommands();
            updateLoggersStatusLoopAsync();
            IsUIEnabled = true;
        }

        #endregion

        #region Public properties

        public ICommand EnableIntelKeywordDetectorAdapterLogging { get; private set; }
        public ICommand DisableIntelKeywordDetectorAdapterLogging { get; private set; }
        public ICommand OpenIntelKeywordDetectorAdapterLogsFolder { get; private set; }

        public ICommand EnableSecondStageRawDumpsLogging { get; private set; }
        public ICommand DisableSecondStageRawDumpsLogging { get; private set; }
        public ICommand OpenSecondStageRawDumpsFolder { get; private set; }

        public bool IsIntelKeywordDetectorAdapterLogging
        {
            get
            {
                return _isIntelKeywordDetectorAdapterLogging;
            }
            private set
            {
                if (value != _isIntelKeywordDetectorAdapterLogging)
                {
                    _isIntelKeywordDetectorAdapterLogging = value;
                    onPropertyChanged("IsIntelKeywordDetectorAdapterLogging");
                }
            }
        }

        public bool IsSecondStageDumpsLogging
        {
            get
            {
                return _isSecondStageDumpsLogging;
            }
            private set
            {
                if (value != _isSecondStageDumpsLogging)
                {
                    _isSecondStageDumpsLogging = value;
                    onPropertyChanged("IsSecondStageDumpsLogging");
                }
            }
        }

        #endregion

        #region Private methods

        private void prepareCommands()
        {
            EnableIntelKeywordDetectorAdapterLogging = createEnableIntelKeywordDetectorAdapterLoggingCommand();
            DisableIntelKeywordDetectorAdapterLogging = createDisableIntelKeywordDetectorAdapterLoggingCommand();
            OpenIntelKeywordDetectorAdapterLogsFolder = createOpenIntelKeywordDetectorAdapterLogsFolderCommand();

            EnableSecondStageRawDumpsLogging = createEnableSecondStageRawDumpsLoggingCommand();
            DisableSecondStageRawDumpsLogging = createDisableSecondStageRawDumpsLoggingCommand();
            OpenSecondStageRawDumpsFolder = createOpenSecondStageRawDumpsFolderCommand();
        }

        private ICommand createEnableIntelKeywordDetectorAdapterLoggingCommand()
        {
            // Every command here goes through createCommand, so the UI is disabled during the call
            // and any exception is logged as Critical instead of escaping.
            return createCommand(
               "Enable IntelKeywordDetectorAdapter logger",
               () =>
               {
                   enableOrDisableIntelKeywordDetectorAdapterLogs(true);
               });
        }

        private ICommand createDisableIntelKeywordDetectorAdapterLoggingCommand()
        {
            return createCommand(
               "Disable IntelKeywordDetectorAdapter logger",
               () =>
               {
                   enableOrDisableIntelKeywordDetectorAdapterLogs(false);
               });
        }

        private ICommand createOpenIntelKeywordDetectorAdapterLogsFolderCommand()
        {
            return createCommand(
               "Open IntelKeywordDetectorAdapter logs folder",
               () =>
               {
                   openLogsFolder(_intelKeywordDetectorAdapterHandler);
               });
        }

        private ICommand createEnableSecondStageRawDumpsLoggingCommand()
        {
            return createCommand(
               "Enable Second Stage Raw Dumps logging",
               () =>
               {
                   enableOrDisableSecondsStageRawDumpsLogging(true);
               });
        }

        private ICommand createDisableSecondStageRawDumpsLoggingCommand()
        {
            return createCommand(
               "Disable Second Stage Raw Dumps logging",
               () =>
               {
                   enableOrDisableSecondsStageRawDumpsLogging(false);
               });
        }

        private ICommand createOpenSecondStageRawDumpsFolderCommand()
        {
            return createCommand(
               "Open Second Stage Raw Dumps folder",
               () =>
               {
                   openLogsFolder(_secondStageDumpsHandler);
               });
        }

        /// <summary>
        /// The order matters. The "already set" check comes before the service check, so asking for
        /// the current state succeeds even with the AAR service missing. The setting changes only
        /// once the service is known to be there, and the result is checked only after the restart
        /// attempt.
        /// </summary>
        private void enableOrDisableIntelKeywordDetectorAdapterLogs(bool enable)
        {
            if (isLoggerAlreadySetToWantedValue(_intelKeywordDetectorAdapterHandler, enable))
                return;

            if (isAarServiceNotAvailable())
                return;

            enableOrDisableLogging(_intelKeywordDetectorAdapterHandler, enable);
            // The bool result is not used. A timeout is already logged inside, and the state check
            // below runs either way.
            tryRestartAarService();
            checkIfSuccesfullyChangedLogging(_intelKeywordDetectorAdapterHandler, enable);
        }

        /// <summary>
        /// Returns true and logs at Info when nothing needs to change. For example, enabling a
        /// logger that is already enabled logs "&lt;LoggerName&gt; logs are already enabled. No
        /// need to change".
        /// </summary>
        private bool isLoggerAlreadySetToWantedValue(ILogsHandler handler, bool expectedValue)
        {
            if (handler.IsLoggingEnabled == expectedValue)
            {
                _loggerService.Log(
                    $"{handler.LoggerName} logs are already {(expectedValue ? "enabled" : "disabled")}. No need to change",
                    MessageSeverity.Info);

                return true;
            }

            return false;
        }

        /// <summary>
        /// This path has no AAR service check and no service restart. The user is offered an OS
        /// restart instead, and the check below runs once ShowRestartOsWindow returns.
        /// </summary>
        private void enableOrDisableSecondsStageRawDumpsLogging(bool enable)
        {
            if (isLoggerAlreadySetToWantedValue(_secondStageDumpsHandler, enable))
                return;

            enableOrDisableLogging(_secondStageDumpsHandler, enable);

            _osRestartService.ShowRestartOsWindow(
                $"{(enable ? "Enabling" : "Disabling")} Second Stage Raw Dumps logging requires OS restart. Do you want to restart OS now?",
                "OS restart required");

            // Logs at Info when IsLoggingEnabled now matches the request, and at Error when it
            // does not.
            checkIfSuccesfullyChangedLogging(_secondStageDumpsHandler, enable);
        }

        private void enableOrDisableLogging(ILogsHandler handler, bool enable)
        {
            if (enable)
            {
                handler.EnableLogging();
            }
            else
            {
                handler.DisableLogging();
            }
        }

        /// <summary>
        /// Only logs the outcome. Callers get nothing back, and nothing is undone when the state
        /// does not match.
        /// </summary>
        private void checkIfSuccesfullyChangedLogging(ILogsHandler handler, bool shouldBeEnabled)
        {
            if (handler.IsLoggingEnabled == shouldBeEnabled)
            {
                _loggerService.Log(
                    $"{(shouldBeEnabled ? "Enabling" : "Disabling")} {handler.LoggerName} logger successfuly finished",
                    MessageSeverity.Info);
            }
            else
            {
                _loggerService.Log(
                    $"{(shouldBeEnabled ? "Enabling" : "Disabling")} {handler.LoggerName} logger failed",
                    MessageSeverity.Error);
            }
        }

        /// <summary>
        /// The directory is checked first, so a missing path is logged as an error and Explorer is
        /// not started.
        /// </summary>
        private void openLogsFolder(ILogsHandler logsHandler)
        {
            if (!_fileService.DirectoryExists(logsHandler.LogsDirectoryPath))
            {
                _loggerService.Log($"Cannot open {logsHandler.LogsDirectoryPath} folder - it does not exist!", MessageSeverity.Error);
                return;
            }

            // Explorer is started through the process handler with the directory path as its
            // argument.
            var explorerStartInfo =
                new ProcessStartInfo
                {
                    Arguments = logsHandler.LogsDirectoryPath,
                    FileName = "explorer.exe"
                };

            _processHandler.Start(explorerStartInfo);
        }

        /// <summary>
        /// Returns true and logs an Error when the service is not available, so the caller's early
        /// return reads as a guard.
        /// </summary>
        private bool isAarServiceNotAvailable()
        {
            if (!_aarServiceHandler.IsServiceAvailable)
            {
                _loggerService.Log("AAR Service is not available - cannot enable", MessageSeverity.Error);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Allows the restart 15 seconds and catches both System.TimeoutException and the
        /// ServiceProcess TimeoutException, logging them and returning false. Any other exception
        /// goes up to createCommand, which logs it as Critical, so the state check in the caller is
        /// then skipped.
        /// </summary>
        private bool tryRestartAarService()
        {
            try
            {
                _aarServiceHandler.Service.Restart(TimeSpan.FromSeconds(15.0));
                return true;
            }
            catch (TimeoutException)
            {
                logTimeout();
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                logTimeout();
            }

            return false;
        }

        private void logTimeout()
        {
            _loggerService.Log("Timeout during restarting AAR service!", MessageSeverity.Error);
        }

        /// <summary>
        /// Has no exit condition. Each 100 ms pass copies both handlers' state into the properties,
        /// and their setters raise events only on change.
        /// </summary>
        private async Task updateLoggersStatusLoopAsync()
        {
            while (true)
            {
                await _taskService.Delay(100);

                IsIntelKeywordDetectorAdapterLogging = _intelKeywordDetectorAdapterHandler.IsLoggingEnabled;
                IsSecondStageDumpsLogging = _secondStageDumpsHandler.IsLoggingEnabled;
            }
        }

        #endregion
    }
}
