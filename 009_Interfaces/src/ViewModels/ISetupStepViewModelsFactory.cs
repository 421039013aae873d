/*
 * Builds each setup wizard step's view model. Most steps receive the IWizardRouter, and the
 * welcome, license, warning-note and UI-installation steps also receive the ISetupConfig. The
 * failure step takes either an exception or error codes, plus a close action, instead of a router.
 * The warnings step receives the reboot flag and the warning codes to show.
 */
using System;
using System.Collections.Generic;
using Interfaces.Core;

namespace Interfaces.ViewModels
{
    public interface ISetupStepViewModelsFactory
    {
        ISetupStepViewModel CreateWelcomeViewModel(IWizardRouter router, ISetupConfig setupConfig);
        ISetupStepViewModel CreateLicenseStepViewModel(IWizardRouter router, ISetupConfig setupConfig);
        ISetupStepViewModel CreateDriverSetupWarningNoteViewModel(IWizardRouter router, ISetupConfig setupConfig);
        ISetupStepViewModel CreateUiInstallationViewModel(IWizardRouter router, ISetupConfig setupConfig);

        ISetupStepViewModel CreateProgressViewModel(IWizardRouter router);

        ISetupStepViewModel CreateFinishViewModel(IWizardRouter router);

        ISetupStepViewModel CreateRestartFailedViewModel(IWizardRouter router);

        ISetupStepViewModel CreateSetupFailedViewModel(Exception ex, Action closeAction);

        ISetupStepViewModel CreateSetupFailedViewModel(IEnumerable<InternalErrorCode> codes, Action closeAction);

        ISetupStepViewModel CreateFinishSetupWithoutRestartViewModel(IWizardRouter router);

        ISetupStepViewModel CreateSetupWarningsViewModel(IWizardRouter router, bool needReboot, IEnumerable<InternalErrorCode> warningCodes);

        ISetupStepViewModel CreatePinningRemovalWarningViewModel(IWizardRouter router);

        ISetupStepViewModel CreateNGSAWarningViewModel(IWizardRouter router);
    }
}
