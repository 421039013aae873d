/*
 * Wizard step asking whether to install the user interface, with the checkbox checked at first.
 * Next writes that choice into the shared setup config, switches to the progress step, runs the
 * setup and passes its task to the router's AfterSetup. Back picks one of two warning steps from a
 * config flag, and Cancel closes the wizard through the router.
 */
using Interfaces;
using Interfaces.SetupProcedures;
using Interfaces.ViewModels;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    public class UserInterfaceRequestViewModel : StepViewModelBase, ISetupStepViewModel
    {
        private const string _dataTemplate = "UserInterfaceRequestDataTemplate";
        private readonly ISetupConfig _setupConfig;
        private readonly ISetupModel _setupModel;
        private readonly IWizardRouter _router;
        /// <summary>
        /// Nullable to match a three-state checkbox; the initial true schedules the UI install
        /// unless the user unchecks it.
        /// </summary>
        private bool? _isUIInstallationChecked = true;

        public UserInterfaceRequestViewModel(ISetupModel setupModel, ISetupConfig setupConfig, IWizardRouter router)
        {
            _setupConfig = setupConfig;
            _setupModel = setupModel;
            _router = router;
            NextCommand = new RelayCommand(Next);
            BackCommand = new RelayCommand(Back);
            CancelCommand = new RelayCommand(_router.Close);
        }

        public string DataTemplate => _dataTemplate;

        public bool? IsUiInstallationChecked
        {
            get => _isUIInstallationChecked;
            set
            {
                // Notify only on a real change, so re-setting the same value raises no
                // PropertyChanged.
                if (_isUIInstallationChecked != value)
                {
                    _isUIInstallationChecked = value;
                    OnPropertyChanged();
                }
            }
        }

        public System.Windows.Input.ICommand NextCommand { get; private set; }
        public System.Windows.Input.ICommand BackCommand { get; private set; }
        public System.Windows.Input.ICommand CancelCommand { get; private set; }

        private void Back()
        {
            // The previous step depends on this flag: the pinning removal warning if it is set,
            // otherwise the driver setup warning note.
            if (_setupConfig.ShowPinningRemovalWarning)
            {
                _router.MoveToStep(_router.PinningRemovalWarningViewModel);
            }
            else
            {
                _router.MoveToStep(_router.DriverSetupWarningNoteViewModel);
            }
        }

        /// <summary>
        /// Async void: the command's Execute returns at the first await, while setup still runs.
        /// </summary>
        private async void Next()
        {
            // Only true schedules the install; false and null (indeterminate) both leave it
            // unscheduled. This must be set before RunSetup receives the config.
            _setupConfig.IsUiInstallationScheduled = IsUiInstallationChecked == true;
            // Showing the progress step first keeps it on screen while RunSetup runs.
            _router.MoveToStep(_router.ProgressViewModel);
            await _router.AfterSetup(_setupModel.RunSetup(_setupConfig));
        }
    }
}
