/*
 * The final step when setup needs a reboot. Until Restart succeeds, its CloseReason asks for
 * confirmation with the CLOSE_RESTART_APP_PROMPT resource key and reports SUCCESS_REBOOT_REQUIRED.
 * Restart calls the system restart API. A false result moves to the restart-failed step. A true
 * result drops the prompt, switches the code to SUCCESS_RESTART_REQUIRED and closes through the
 * router.
 */
using System.ComponentModel;
using System.Windows.Input;
using Interfaces.Core.SystemApi;
using Interfaces.ViewModels;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    public class FinishSetupViewModel : StepViewModelBase, ISetupStepViewModel, INotifyPropertyChanged
    {
        private const string _dataTemplate = "FinishSetupDataTemplate";
        private const string _closeWarningResourceKey = "CLOSE_RESTART_APP_PROMPT";
        private readonly ISystemRestartApi _systemRestartApi;
        private readonly IWizardRouter _router;

        public FinishSetupViewModel(ISystemRestartApi systemRestartApi, IWizardRouter router)
        {
            _router = router;
            _systemRestartApi = systemRestartApi;
            CloseReason.CloseInformationKey = _closeWarningResourceKey;
            CloseReason.CloseRetCode = WindowsError.SUCCESS_REBOOT_REQUIRED;
            CloseReason.ShouldPromptOpened = true;
            RestartCommand = new RelayCommand(Restart);
        }

        public string DataTemplate => _dataTemplate;

        public ICommand RestartCommand { get; }

        private void Restart()
        {
            bool isSuccessed = _systemRestartApi.RestartSystem();
            if (!isSuccessed)
            {
                _router.MoveToStep(_router.RestartFailedViewModel);
                return;
            }

            // Updated before router.Close, so anything reading this step's CloseReason during the
            // close sees the new values.
            CloseReason.ShouldPromptOpened = false;
            CloseReason.CloseRetCode = WindowsError.SUCCESS_RESTART_REQUIRED;
            _router.Close();
        }
    }
}
