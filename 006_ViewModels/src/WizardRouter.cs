/*
 * Navigates the setup wizard by handing step view models to a switch-to-view delegate. Each step
 * property asks the factory for a new instance on every read, passing this router and the shared
 * setup config, so a revisited step is rebuilt, not reused. The AfterSetup overloads await a setup
 * task and pick the next step from its result. Success leads to a finish or warnings step, and an
 * unsuccessful result to a failure step with fatal error codes. If awaiting throws, a failure step
 * is built from the exception. Close and the failure steps' Quit use the same close action.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Interfaces;
using Interfaces.Core;
using Interfaces.SetupProcedures;
using Interfaces.ViewModels;
using Tools;

namespace ViewModels
{
    public class WizardRouter : IWizardRouter
    {
        /// <summary>
        /// Every navigation in this class, including the error steps, ends in a call to this
        /// delegate.
        /// </summary>
        private readonly Action<ISetupStepViewModel> _switchToView;
        /// <summary>
        /// Passed unchanged to the failure steps, so their Quit and this router's Close invoke the
        /// same action.
        /// </summary>
        private readonly Action _closeAction;
        private readonly ISetupConfig _setupConfig;
        private readonly ISetupStepViewModelsFactory _stepsFactory;
        private readonly IErrorCodesHandler _errorCodesHandler;

        public WizardRouter(ISetupStepViewModelsFactory stepsFactory, ISetupConfig setupConfig,
            IErrorCodesHandler errorCodesHandler, Action<ISetupStepViewModel> switchToView,
            Action closeAction)
        {
            _setupConfig = setupConfig;
            _stepsFactory = stepsFactory;
            _switchToView = switchToView;
            _closeAction = closeAction;
            _errorCodesHandler = errorCodesHandler;
        }

        /// <summary>
        /// Reading any step property twice creates two separate view models.
        /// </summary>
        public ISetupStepViewModel WelcomeViewModel
        {
            get { return _stepsFactory.CreateWelcomeViewModel(this, _setupConfig); }
        }

        public ISetupStepViewModel LicenseStepViewModel
        {
            get { return _stepsFactory.CreateLicenseStepViewModel(this, _setupConfig); }
        }

        public ISetupStepViewModel DriverSetupWarningNoteViewModel
        {
            get { return _stepsFactory.CreateDriverSetupWarningNoteViewModel(this, _setupConfig); }
        }

        public ISetupStepViewModel UiInstallationViewModel
        {
            get { return _stepsFactory.CreateUiInstallationViewModel(this, _setupConfig); }
        }

        public ISetupStepViewModel ProgressViewModel
        {
            get { return _stepsFactory.CreateProgressViewModel(this); }
        }

        public ISetupStepViewModel FinishViewModel
        {
            get { return _stepsFactory.CreateFinishViewModel(this); }
        }

        public ISetupStepViewModel FinishWithoutRestartViewModel
        {
            get { return _stepsFactory.CreateFinishSetupWithoutRestartViewModel(this); }
        }

        public ISetupStepViewModel RestartFailedViewModel
        {
            get { return _stepsFactory.CreateRestartFailedViewModel(this); }
        }

        public ISetupStepViewModel PinningRemovalWarningViewModel
        {
            get { return _stepsFactory.CreatePinningRemovalWarningViewModel(this); }
        }

        public ISetupStepViewModel NGSAWarningViewModel
        {
            get { return _stepsFactory.CreateNGSAWarningViewModel(this); }
        }

        public void MoveToStep(ISetupStepViewModel step)
        {
            _switchToView.Invoke(step);
        }

        public void MoveToErrorStep(Exception ex)
        {
            var stepViewModel = _stepsFactory.CreateSetupFailedViewModel(ex, _closeAction);
            _switchToView.Invoke(stepViewModel);
        }

        /// <summary>
        /// The caller picks the success step, and this overload never shows warnings, so
        /// result.Errors is only read on failure.
        /// </summary>
        public async Task AfterSetup(Task<ISetupResult> setupTask, ISetupStepViewModel finishView)
        {
            try
            {
                // Awaiting rethrows the task's failure, which the catch below turns into an
                // exception-based failure step. Exceptions from the navigation calls inside the
                // try are caught the same way.
                var result = await setupTask;
                if (result.IsSuccessful)
                {
                    MoveToStep(finishView);
                }
                else
                {
                    // If the handler returns no fatal codes, the failure step shows an empty
                    // message list.
                    var fatalErrors = _errorCodesHandler.GetFatalErrors(result.Errors);
                    MoveToErrorStep(fatalErrors);
                }
            }
            catch (Exception ex)
            {
                MoveToErrorStep(ex);
            }
        }

        public async Task AfterSetup(Task<ISetupResult> setupTask)
        {
            try
            {
                var result = await setupTask;
                if (result.IsSuccessful)
                {
                    // Example: a successful result with NeedReboot true and two user warnings goes
                    // to the warnings step, which shows both warnings and then FinishViewModel.
                    // With no warnings, the same result goes straight to FinishViewModel.
                    var warnings = _errorCodesHandler.GetWarningCodesForUser(result.Errors);
                    if (warnings.IsEmpty())
                    {
                        if (result.NeedReboot)
                        {
                            MoveToStep(FinishViewModel);
                        }
                        else
                        {
                            MoveToStep(FinishWithoutRestartViewModel);
                        }
                    }
                    else
                    {
                        MoveToWarning(result.NeedReboot, warnings);
                    }
                }
                else
                {
                    var fatalErrors = _errorCodesHandler.GetFatalErrors(result.Errors);
                    MoveToErrorStep(fatalErrors);
                }
            }
            catch (Exception ex)
            {
                MoveToErrorStep(ex);
            }
        }

        public void Close()
        {
            // The same action the failure steps get, invoked with no return code. What it does is
            // decided by whoever constructs the router.
            _closeAction.Invoke();
        }

        private void MoveToWarning(bool needReboot, IEnumerable<InternalErrorCode> warnings)
        {
            MoveToStep(_stepsFactory.CreateSetupWarningsViewModel(this, needReboot, warnings));
        }

        private void MoveToErrorStep(IEnumerable<InternalErrorCode> codes)
        {
            var stepViewModel = _stepsFactory.CreateSetupFailedViewModel(codes, _closeAction);
            _switchToView.Invoke(stepViewModel);
        }
    }
}
