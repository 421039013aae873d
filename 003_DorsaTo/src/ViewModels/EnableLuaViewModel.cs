/*
 * Lets the user turn the EnableLUA registry value on and shows its current state. The command
 * reads the value through the known-registry handler and writes true only when it is not already
 * true. It then reads the value back and offers an OS restart only when the read-back confirms the
 * change. A background loop reads the value every 100 ms into EnableLuaStatus, so the status also
 * follows changes made outside the application. No command here turns the value off.
 */
using MvaAppNetFrameworkShared.Services;
using MvaAppShared;
using MvaAppShared.Logging;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DorsaTo.ViewModels
{
    public class EnableLuaViewModel :
        ViewModelBase,
        IEnableLuaViewModel
    {
        #region Private fields

        private readonly IKnownRegsHandler _knownRegsHandler;
        private readonly ITaskService _taskService;
        private readonly IOsRestartService _osRestartService;

        private bool _enableLuaStatus;

        #endregion

        #region Constructors

        public EnableLuaViewModel(
            ILoggerService loggerService,
            IKnownRegsHandler knownRegsHandler,
            ITaskService taskService,
            IOsRestartService osRestartService
            )
            : base(
                  loggerService)
        {
            _knownRegsHandler = knownRegsHandler;
            _taskService = taskService;
            _osRestartService = osRestartService;
            createCommands();
            // Not awaited. The first status read happens only after the loop's first 100 ms delay.
            updateStatusesLoopAsync();
            IsUIEnabled = true;
        }

        #endregion

        #region Public properties

        public ICommand EnableLua { get; private set; }

        public bool EnableLuaStatus
        {
            get
            {
                return _enableLuaStatus;
            }
            private set
            {
                if (value != _enableLuaStatus)
                {
                    _enableLuaStatus = value;
                    onPropertyChanged("EnableLuaStatus");
                }
            }
        }

        #endregion

        #region Private methods

        private void createCommands()
        {
            EnableLua = createEnableLuaCommand();
        }

        private ICommand createEnableLuaCommand()
        {
            return createCommand(
                "Setting EnableLua registry value",
                () =>
                {
                    // This early return still counts as success: createCommand logs "finished"
                    // after it.
                    if (_knownRegsHandler.EnableLUA == true)
                    {
                        _loggerService.Log("No need to set EnableLUA value to 1 - it's already set", MessageSeverity.Info);
                        return;
                    }

                    _knownRegsHandler.EnableLUA = true;

                    // The value is read back instead of trusting the write. If it is still not
                    // true, the command ends without a restart prompt, and createCommand still
                    // logs it as finished.
                    if (_knownRegsHandler.EnableLUA == true)
                    {
                        showRestartOsMessageBox("EnableLUA value changed to 1");
                    }
                });
        }

        private void showRestartOsMessageBox(string reason)
        {
            _osRestartService.ShowRestartOsWindow(
                    $"{reason}. OS restart required. Do you want to do it now?",
                    "OS restart required!");
        }

        /// <summary>
        /// Has no exit condition, so it keeps polling for the object's lifetime. The setter raises
        /// a change only when the value differs.
        /// </summary>
        private async Task updateStatusesLoopAsync()
        {
            while (true)
            {
                await _taskService.Delay(100);
                EnableLuaStatus = _knownRegsHandler.EnableLUA;
            }
        }

        #endregion
    }
}
