/*
 * A warning page shown after the license step. Back always returns to the license step, and Cancel
 * closes through the router. Next branches on the setup config's pinning flag.
 */
using System.ComponentModel;
using System.Windows.Input;
using Interfaces;
using Interfaces.ViewModels;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    public class DriverSetupWarningNoteViewModel : StepViewModelBase, ISetupStepViewModel, INotifyPropertyChanged
    {
        private const string _dataTemplate = "DriverSetupWarningNoteDataTemplate";
        private readonly IWizardRouter _router;
        private readonly ISetupConfig _setupConfig;

        public DriverSetupWarningNoteViewModel(IWizardRouter router, ISetupConfig setupConfig)
        {
            _router = router;
            _setupConfig = setupConfig;
            NextCommand = new RelayCommand(Next);
            BackCommand = new RelayCommand(Back);
            CancelCommand = new RelayCommand(router.Close);
        }

        public string DataTemplate => _dataTemplate;

        public ICommand NextCommand { get; }

        public ICommand BackCommand { get; }

        public ICommand CancelCommand { get; }

        private void Back()
        {
            // Every Back press builds a new license step through the router, so its acceptance
            // checkbox starts unchecked again.
            _router.MoveToStep(_router.LicenseStepViewModel);
        }

        /// <summary>
        /// Either branch ends on the user interface step. The pinning warning only adds a stop before
        /// it.
        /// </summary>
        private void Next()
        {
            // The flag is read at click time, so changes made to the shared config before Next are
            // honoured.
            if (_setupConfig.ShowPinningRemovalWarning)
            {
                _router.MoveToStep(_router.PinningRemovalWarningViewModel);
            }
            else
            {
                _router.MoveToStep(_router.UiInstallationViewModel);
            }
        }
    }
}
