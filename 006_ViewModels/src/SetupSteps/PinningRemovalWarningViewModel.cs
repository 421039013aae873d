/*
 * Next continues to the user interface installation step, Back returns to the driver warning note,
 * and Cancel closes through the router. Each move asks the router for a fresh step instance, so
 * going back rebuilds the driver warning note rather than restoring the earlier one. The driver
 * warning note routes here only when ShowPinningRemovalWarning is set.
 */
using System.ComponentModel;
using System.Windows.Input;
using Interfaces.ViewModels;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    /// <summary>
    /// Optional step between the driver warning note and the user interface step.
    /// </summary>
    public class PinningRemovalWarningViewModel : StepViewModelBase, ISetupStepViewModel, INotifyPropertyChanged
    {
        private const string _dataTemplate = "PinningRemovalWarningDataTemplate";
        private readonly IWizardRouter _router;

        public PinningRemovalWarningViewModel(IWizardRouter router)
        {
            _router = router;

            NextCommand = new RelayCommand(() => _router.MoveToStep(_router.UiInstallationViewModel));
            BackCommand = new RelayCommand(() => _router.MoveToStep(_router.DriverSetupWarningNoteViewModel));
            CancelCommand = new RelayCommand(_router.Close);
        }

        public string DataTemplate => _dataTemplate;

        public ICommand NextCommand { get; }

        public ICommand BackCommand { get; }

        public ICommand CancelCommand { get; }
    }
}
