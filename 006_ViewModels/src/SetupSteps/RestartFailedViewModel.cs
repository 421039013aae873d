/*
 * Shown when the system restart request returns false. Its CloseReason closes without a prompt but
 * still reports SUCCESS_REBOOT_REQUIRED, and Quit closes through the router.
 */
using System.ComponentModel;
using System.Windows.Input;
using Interfaces.Core.SystemApi;
using Interfaces.ViewModels;
using SetupRST.Tools;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    public class RestartFailedViewModel : StepViewModelBase, ISetupStepViewModel, INotifyPropertyChanged
    {
        private const string _dataTemplate = "RestartFailedDataTemplate";

        public RestartFailedViewModel(IWizardRouter router)
        {
            // Only the Quit command below keeps a reference to the router.
            router.ThrowOnNull(nameof(router));
            QuitCommand = new RelayCommand(router.Close);
            CloseReason.ShouldPromptOpened = false;
            CloseReason.CloseRetCode = WindowsError.SUCCESS_REBOOT_REQUIRED;
        }

        public string DataTemplate => _dataTemplate;

        public ICommand QuitCommand { get; }
    }
}
