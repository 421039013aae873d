using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Interfaces;
using Interfaces.Core;
using Interfaces.Core.Driver;
using Interfaces.Core.Hardware;
using Interfaces.Core.Inf;
using Interfaces.Core.Platform;
using Interfaces.Core.SystemApi;
using Interfaces.Logging;
using Interfaces.ViewModels;
using SetupRST.Tools;
using SetupRST.Tools.Driver;
using SetupRST.Tools.EmbeddedResource;
using SetupRST.Tools.Hardware;
using SetupRST.Tools.Inf;
using SetupRST.Tools.Logging;
using SetupRST.Tools.Platform;
using SetupRST.Tools.SetupProcedures;
using SetupRST.Tools.SystemApi;
using ViewModels;

namespace SetupRST
{
    /// <summary>
    /// Builds and joins the wizard: logger, setup config, platform, license, services, factory,
    /// main view model and router; StartAsync then detects the platform, loads the license and
    /// shows the first step. It holds no WPF type: App gives it the exit action and disposes it at
    /// exit. The Create* methods make the pieces that only Windows has (CIM, services, OS version).
    /// RunCommandLineAsync runs the command line's job in place of the wizard.
    /// </summary>
    public class CompositionRoot : IDisposable
    {
        /// <summary>
        /// Neither the NGSA M10's device ids nor the pinning service's name is set, so neither warning
        /// step is shown.
        /// </summary>
        private static readonly string[] _ngsaM10DeviceIds = new string[0];
        private const string _pinningServiceName = null;

        private readonly Logger _logger;
        private readonly ISecureDirectory _workDirectory;
        private readonly IPlatformConfiguration _platformConfiguration;
        private readonly ILicenseLoader _licenseLoader;
        private readonly ISetupStepViewModelsFactory _stepsFactory;
        private readonly SetupModel _setupModel;
        private readonly Action<WindowsError> _exit;

        public CompositionRoot(Action<WindowsError> exitAction)
        {
            var fileSystem = new FileSystem();
            // The archive limit stays far above one line, or the first line would archive forever.
            Logger = _logger = new Logger(
                new LoggerConfig
                {
                    LogDirPath = Path.Combine(Path.GetTempPath(), "SetupRST"),
                    LogFileName = "SetupRST.log",
                    ArchiveFileName = "SetupRST.old.log",
                    ArchiveAboveSize = 1024 * 1024
                },
                new ObjectDecoder(),
                new LogEntryFormatter(new[] { LogOutputField.LEVEL, LogOutputField.DATE_TIME, LogOutputField.MESSAGE }),
                fileSystem,
                dir => new SecureDirectory(dir, fileSystem));

            // The steps only read the two flags, so they are set before the first step exists.
            var hardwareChecker = CreateHardwareChecker();
            SetupConfig = new SetupConfig
            {
                ShowNGSADetectedWarning = hardwareChecker.IsNgsaM10Detected(),
                ShowPinningRemovalWarning = CreateServiceApi().IsPinningServiceRunning()
            };

            // The wizard's own assembly holds the license pages; the tools library holds the driver bundles.
            var wizardAssembly = typeof(CompositionRoot).Assembly;
            var kitVersion = wizardAssembly.GetName().Version;
            _workDirectory = new SecureDirectory(
                fileSystem.Path.Combine(fileSystem.Path.GetTempPath(), fileSystem.Path.GetRandomFileName()), fileSystem);
            var driverRepository = new DriverRepository(new EmbeddedResourceExtractor(typeof(DriverRepository).Assembly), fileSystem);
            var infRepository = new InfRepository(new InfParser(fileSystem), fileSystem);
            var registryApi = new RegistryApi();
            _platformConfiguration = CreatePlatformConfiguration(driverRepository, infRepository, _workDirectory,
                hardwareChecker, registryApi, kitVersion);
            _licenseLoader = new LicenseLoader(new EmbeddedResourceExtractor(wizardAssembly));

            var driverInstaller = new DriverInstaller(new NativeDriverInstaller());
            _setupModel = new SetupModel(
                new BaseSetupProcedure(driverRepository, infRepository, _workDirectory, hardwareChecker,
                    driverInstaller, driverInstaller, registryApi, kitVersion, Logger),
                new ExtractDriversSetupProcedure(driverRepository, fileSystem),
                _platformConfiguration, Logger);
            var errorCodesHandler = new ErrorCodesHandler();
            _stepsFactory = new SetupStepViewModelsFactory(
                new Lazy<ISetupModel>(() => _setupModel),
                new Lazy<ILicenseLoader>(() => _licenseLoader),
                new Lazy<ISystemRestartApi>(CreateSystemRestartApi),
                new Lazy<IPlatformConfiguration>(() => _platformConfiguration),
                Logger,
                kitVersion,
                new Lazy<IErrorCodesHandler>(() => errorCodesHandler));

            _exit = code =>
            {
                Logger.Info("Setup exits with {value1}", code);
                exitAction(code);
            };
            MainViewModel = new MainViewModel(_exit);
            // The router closes through the prompt, so a step's CloseReason decides the exit code.
            Router = new WizardRouter(_stepsFactory, SetupConfig, errorCodesHandler, MainViewModel.SwitchStep,
                MainViewModel.InvokeApplicationClose);
        }

        public ILogger Logger { get; }

        public ISetupConfig SetupConfig { get; }

        public MainViewModel MainViewModel { get; }

        public WizardRouter Router { get; }

        /// <summary>
        /// The platform's properties and the license are read by the steps, so both are ready
        /// before the welcome step is built. An unsupported platform, or one without a device that the
        /// VMD driver's INF matches, ends on the failure step.
        /// </summary>
        public async Task StartAsync()
        {
            try
            {
                _platformConfiguration.DetectPlatformConfiguration();
            }
            catch(SetupException ex)
            {
                MoveToFailure(ex.ErrorCode);
                return;
            }

            if(!_platformConfiguration.IsPlatformSupported || !_platformConfiguration.IsVmdSupported)
            {
                MoveToFailure(InternalErrorCode.Setup_PlatformNotSupported);
                return;
            }

            MainViewModel.IsLoadingPanelOpened = true;
            await _licenseLoader.LoadLicenseAsync();
            MainViewModel.IsLoadingPanelOpened = false;
            Router.MoveToStep(Router.WelcomeViewModel);
        }

        /// <summary>
        /// "-extractdrivers &lt;folder&gt;" copies the driver packages to the folder without the wizard and
        /// exits with 0, or 1603 on failure. Any other command line is left to the wizard (false).
        /// </summary>
        public async Task<bool> RunCommandLineAsync(string[] args)
        {
            if(args.FirstOrDefault() != "-extractdrivers")
            {
                return false;
            }

            SetupConfig.ConfiguredMode = SetupMode.ExtractDrivers;
            SetupConfig.ExtractDriversRootPath = args.ElementAtOrDefault(1);
            _exit((await _setupModel.RunSetup(SetupConfig)).IsSuccessful ? WindowsError.SUCCESS : WindowsError.INSTALL_FAILURE);
            return true;
        }

        /// <summary>
        /// Deletes the extracted drivers and closes the log file.
        /// </summary>
        public void Dispose()
        {
            _workDirectory.Dispose();
            _logger.Dispose();
        }

        /// <summary>
        /// The router's own failure step for codes is private, so the step is built here.
        /// </summary>
        private void MoveToFailure(InternalErrorCode code)
        {
            Router.MoveToStep(_stepsFactory.CreateSetupFailedViewModel(new[] { code }, Router.Close));
        }

        protected virtual IHardwareChecker CreateHardwareChecker()
        {
            return new HardwareChecker(new CimHelper(), _ngsaM10DeviceIds);
        }

        protected virtual IServiceApi CreateServiceApi()
        {
            return new ServiceApi(_pinningServiceName);
        }

        protected virtual ISystemRestartApi CreateSystemRestartApi()
        {
            return new SystemRestartApi(new CimHelper());
        }

        protected virtual IPlatformConfiguration CreatePlatformConfiguration(IDriverRepository driverRepository,
            IInfRepository infRepository, ISecureDirectory workDirectory, IHardwareChecker hardwareChecker,
            IRegistryApi registryApi, Version kitVersion)
        {
            return new PlatformConfiguration(driverRepository, infRepository, workDirectory, hardwareChecker,
                registryApi, kitVersion);
        }
    }
}
