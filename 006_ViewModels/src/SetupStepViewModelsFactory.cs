/*
 * Builds each wizard step view model, giving it the router and setup config from the caller plus
 * the services this factory holds. The services are wrapped in Lazy, so each one is only created
 * when the first step that needs it is built. Each call returns a new instance, and nothing is
 * cached here. The two failure overloads take a plain close Action instead of a router, and the
 * failed step binds its Quit command to that action.
 */
using System;
using System.Collections.Generic;
using Interfaces;
using Interfaces.Core;
using Interfaces.Core.Platform;
using Interfaces.Core.SystemApi;
using Interfaces.Logging;
using Interfaces.ViewModels;
using ViewModels.SetupSteps;

namespace ViewModels
{
    public class SetupStepViewModelsFactory : ISetupStepViewModelsFactory
    {
        private readonly ILogger _logger;

        private readonly Version _kitVersion;
        private readonly Lazy<ILicenseLoader> _licenseLoader;
        private readonly Lazy<ISetupModel> _setupModel;
        private readonly Lazy<ISystemRestartApi> _systemRestartApi;
        private readonly Lazy<IPlatformConfiguration> _platformConfiguration;
        private readonly Lazy<IErrorCodesHandler> _errorMessageCreator;

        public SetupStepViewModelsFactory(
            Lazy<ISetupModel> setupModel,
            Lazy<ILicenseLoader> licenseLoader,
            Lazy<ISystemRestartApi> systemRestartApi,
            Lazy<IPlatformConfiguration> platformConfiguration,
            ILogger logger,
            Version kitVersion,
            Lazy<IErrorCodesHandler> errorMessageCreator)
        {
            _licenseLoader = licenseLoader;
            _kitVersion = kitVersion;
            _logger = logger;
            _setupModel = setupModel;
            _systemRestartApi = systemRestartApi;
            _platformConfiguration = platformConfiguration;
            _errorMessageCreator = errorMessageCreator;
        }

        public ISetupStepViewModel CreateWelcomeViewModel(IWizardRouter router, ISetupConfig setupConfig)
        {
            // The welcome step receives only the VersionChange value, read from the platform
            // configuration when the step is created.
            return new WelcomeStepViewModel(_kitVersion.ToString(), _platformConfiguration.Value.VersionChange, router,
                setupConfig);
        }

        public ISetupStepViewModel CreateLicenseStepViewModel(IWizardRouter router, ISetupConfig setupConfig)
        {
            // The license step reads the license text from the loader in its constructor. It also
            // keeps the whole platform configuration, which its Next checks for VMD support before
            // moving on.
            return new LicenseStepViewModel(_licenseLoader.Value, _platformConfiguration.Value, setupConfig, router);
        }

        public ISetupStepViewModel CreateDriverSetupWarningNoteViewModel(IWizardRouter router, ISetupConfig setupConfig)
        {
            return new DriverSetupWarningNoteViewModel(router, setupConfig);
        }

        public ISetupStepViewModel CreateUiInstallationViewModel(IWizardRouter router, ISetupConfig setupConfig)
        {
            // The UI installation step and the progress step receive the same setup model
            // instance, because both read the one Lazy value.
            return new UserInterfaceRequestViewModel(_setupModel.Value, setupConfig, router);
        }

        public ISetupStepViewModel CreateProgressViewModel(IWizardRouter router)
        {
            return new SetupProgressViewModel(_setupModel.Value, router);
        }

        public ISetupStepViewModel CreateFinishViewModel(IWizardRouter router)
        {
            // Only the reboot finish step gets the restart API; the no-restart and restart-failed
            // steps take just the router.
            return new FinishSetupViewModel(_systemRestartApi.Value, router);
        }

        public ISetupStepViewModel CreateFinishSetupWithoutRestartViewModel(IWizardRouter router)
        {
            return new FinishWithoutRestartSetupViewModel(router);
        }

        public ISetupStepViewModel CreateRestartFailedViewModel(IWizardRouter router)
        {
            return new RestartFailedViewModel(router);
        }

        public ISetupStepViewModel CreateSetupWarningsViewModel(IWizardRouter router, bool needReboot,
            IEnumerable<InternalErrorCode> warningCodes)
        {
            // SetupWarningsViewModel asks the error handler to filter these codes into data
            // templates. needReboot decides which finish step follows the last warning.
            return new SetupWarningsViewModel(router, _errorMessageCreator.Value, needReboot, warningCodes);
        }

        public ISetupStepViewModel CreateSetupFailedViewModel(Exception exception, Action closeAction)
        {
            return new SetupFailedViewModel(_logger, exception, _errorMessageCreator.Value, closeAction);
        }

        public ISetupStepViewModel CreateSetupFailedViewModel(IEnumerable<InternalErrorCode> codes, Action closeAction)
        {
            return new SetupFailedViewModel(_logger, codes, _errorMessageCreator.Value, closeAction);
        }

        public ISetupStepViewModel CreatePinningRemovalWarningViewModel(IWizardRouter router)
        {
            return new PinningRemovalWarningViewModel(router);
        }

        public ISetupStepViewModel CreateNGSAWarningViewModel(IWizardRouter router)
        {
            return new NGSAWarningViewModel(router);
        }
    }
}
