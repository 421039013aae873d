/*
 * Navigation for the setup wizard: exposes a fixed view model for each step, moves to a given step
 * or to the error step, closes the wizard, and handles a setup task once it ends. One AfterSetup
 * overload also takes the finish view to show, and the other takes only the task.
 */
using System;
using System.Threading.Tasks;
using Interfaces.SetupProcedures;
namespace Interfaces.ViewModels
{
    public interface IWizardRouter
    {
        ISetupStepViewModel DriverSetupWarningNoteViewModel { get; }
        ISetupStepViewModel FinishViewModel { get; }
        ISetupStepViewModel FinishWithoutRestartViewModel { get; }
        ISetupStepViewModel LicenseStepViewModel { get; }
        ISetupStepViewModel ProgressViewModel { get; }
        ISetupStepViewModel RestartFailedViewModel { get; }
        ISetupStepViewModel UiInstallationViewModel { get; }
        ISetupStepViewModel WelcomeViewModel { get; }
        ISetupStepViewModel PinningRemovalWarningViewModel { get; }
        ISetupStepViewModel NGSAWarningViewModel { get; }

        void Close();
        void MoveToErrorStep(Exception ex);
        void MoveToStep(ISetupStepViewModel step);

        Task AfterSetup(Task<ISetupResult> setupTask, ISetupStepViewModel finishView);

        Task AfterSetup(Task<ISetupResult> setupTask);
    }
}
