/*
 * First wizard step, showing the kit version and whether this install is an upgrade or a
 * downgrade. Next sends the user to the NGSA warning step or straight to the license step,
 * depending on the setup config. Cancel closes the wizard. There is no Back command.
 */
using System.Windows.Input;
using Interfaces;
using Interfaces.SetupProcedures;
using Interfaces.ViewModels;
using ViewModels.Base;

namespace ViewModels.SetupSteps
{
    public class WelcomeStepViewModel : StepViewModelBase, ISetupStepViewModel
    {
        private readonly ISetupConfig _setupConfig;
        private readonly IWizardRouter _router;

        public WelcomeStepViewModel(string kitVersion, VersionChange versionChangeState, IWizardRouter router,
            ISetupConfig setupConfig)
        {
            _setupConfig = setupConfig;
            _router = router;
            CancelCommand = new RelayCommand(router.Close);
            NextCommand = new RelayCommand(Next);
            KitVersion = kitVersion;
            // For any VersionChange other than Downgrade or Upgrade, both flags stay false.
            IsDowngrade = versionChangeState == VersionChange.Downgrade;
            IsUpgrade = versionChangeState == VersionChange.Upgrade;
        }

        public string DataTemplate => "WelcomeViewDataTemplate";

        public ICommand CancelCommand { get; }
        public ICommand NextCommand { get; }
        public string KitVersion { get; }
        public bool IsDowngrade { get; }
        public bool IsUpgrade { get; }
        
        private void Next()
        {
            // The flag inserts the NGSA warning step before the license step; without it, Next
            // goes straight to the license.
            if (_setupConfig.ShowNGSADetectedWarning)
            {
                _router.MoveToStep(_router.NGSAWarningViewModel);
            }

            else
            {
                _router.MoveToStep(_router.LicenseStepViewModel);
            }
        }
    }
}
