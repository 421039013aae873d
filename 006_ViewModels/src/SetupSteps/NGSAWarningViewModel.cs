/*
 * A warning page placed between the welcome and license steps. Next opens the license step, Back
 * returns to welcome, and Cancel closes through the router. SupportHyperlink exposes a fixed
 * support address to the view. The license step's Back returns here when the config's
 * ShowNGSADetectedWarning flag is set.
 */
using System.ComponentModel;
using System.Windows.Input;
using Interfaces.ViewModels;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    public class NGSAWarningViewModel : StepViewModelBase, ISetupStepViewModel, INotifyPropertyChanged
    {
        private const string _dataTemplate = "NGSAWarningDataTemplate";
        private const string _supportHyperlink = "https://support.vendor.example/articles/000057951";
        private readonly IWizardRouter _router;

        public NGSAWarningViewModel(IWizardRouter router)
        {
            _router = router;

            NextCommand = new RelayCommand(() => _router.MoveToStep(_router.LicenseStepViewModel));
            BackCommand = new RelayCommand(() => _router.MoveToStep(_router.WelcomeViewModel));
            CancelCommand = new RelayCommand(_router.Close);
        }

        public string DataTemplate => _dataTemplate;

        public string SupportHyperlink => _supportHyperlink;

        public ICommand NextCommand { get; }

        public ICommand BackCommand { get; }

        public ICommand CancelCommand { get; }
    }
}
