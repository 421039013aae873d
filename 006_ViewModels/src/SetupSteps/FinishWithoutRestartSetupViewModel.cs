/*
 * The final step when no reboot is needed. Its CloseReason closes without a prompt and reports
 * SUCCESS, and OK closes through the router. It offers no back or next path.
 */
using System.ComponentModel;
using System.Windows.Input;
using Interfaces.Core.SystemApi;
using Interfaces.ViewModels;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    public class FinishWithoutRestartSetupViewModel : StepViewModelBase, ISetupStepViewModel, INotifyPropertyChanged
    {
        private const string _dataTemplate = "FinishWithoutRestartDataTemplate";
        private readonly IWizardRouter _router;

        public FinishWithoutRestartSetupViewModel(IWizardRouter router)
        {
            _router = router;
            CloseReason.ShouldPromptOpened = false;
            CloseReason.CloseRetCode = WindowsError.SUCCESS;
            OkCommand = new RelayCommand(() => _router.Close());
        }

        public string DataTemplate => _dataTemplate;

        public ICommand OkCommand { get; }
    }
}
