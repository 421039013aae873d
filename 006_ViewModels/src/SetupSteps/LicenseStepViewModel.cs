using System.ComponentModel;
using System.Windows.Input;
using Interfaces;
using Interfaces.Core;
using Interfaces.Core.Platform;
using Interfaces.ViewModels;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    /// <summary>
    /// Records the license acceptance. It sets the install mode only when moving forward.
    /// </summary>
    public class LicenseStepViewModel : StepViewModelBase, ISetupStepViewModel, INotifyPropertyChanged
    {
        private const string _dataTemplate = "LicenseViewDataTemplate";
        private readonly IWizardRouter _router;
        private readonly ISetupConfig _setupConfig;
        private readonly IPlatformConfiguration _platformConfiguration;
        /// <summary>
        /// Next stays disabled until the license is accepted.
        /// </summary>
        private bool _isNextEnabled = false;
        /// <summary>
        /// The value is nullable so it can bind to a three-state checkbox. Only true counts as
        /// acceptance.
        /// </summary>
        private bool? _isLicenseAccepted = false;

        public LicenseStepViewModel(ILicenseLoader licenseLoader, IPlatformConfiguration platformConfiguration,
            ISetupConfig setupConfig, IWizardRouter router)
        {
            LicenseContent = licenseLoader.LicenseContent;
            _setupConfig = setupConfig;
            _router = router;
            _platformConfiguration = platformConfiguration;
            NextCommand = new RelayCommand(Next);
            BackCommand = new RelayCommand(Back);
            CancelCommand = new RelayCommand(_router.Close);
        }

        public string DataTemplate => _dataTemplate;

        public string LicenseContent { get; }

        public bool IsNextEnabled
        {
            get => _isNextEnabled;

            set
            {
                if (_isNextEnabled != value)
                {
                    _isNextEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool? IsLicenseAccepted
        {
            get => _isLicenseAccepted;
            set
            {
                if (_isLicenseAccepted != value)
                {
                    _isLicenseAccepted = value;
                    // Null and false both disable Next.
                    IsNextEnabled = (_isLicenseAccepted == true);
                    OnPropertyChanged();
                }
            }
        }

        public ICommand CancelCommand { get; }

        public ICommand NextCommand { get; }

        public ICommand BackCommand { get; }

        private void Next()
        {
            // The VMD install mode is written to the shared setup config before leaving, so later
            // steps read it.
            if (_platformConfiguration.IsVmdSupported)
            {
                _setupConfig.ConfiguredMode = SetupMode.VmdComponents;
                _router.MoveToStep(_router.DriverSetupWarningNoteViewModel);
            }
        }

        private void Back()
        {
            // Setup can move back to the license page from either the welcome page or the NG page.
            // In the case where no NG drivers were detected, the welcome page is the creator. In this case,
            // the welcome page should always be the destination of the back button on the license page.
            // In the case where NG drivers were detected, we want to go back to the NG page.

            if (_setupConfig.ShowNGSADetectedWarning)
            {
                _router.MoveToStep(_router.NGSAWarningViewModel);
                return;
            }
            
            _router.MoveToStep(_router.WelcomeViewModel);
        }
    }
}
