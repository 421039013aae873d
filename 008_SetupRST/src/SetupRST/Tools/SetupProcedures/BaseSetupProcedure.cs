using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Interfaces.Core;
using Interfaces.Core.Driver;
using Interfaces.Core.Hardware;
using Interfaces.Core.Inf;
using Interfaces.Core.SystemApi;
using Interfaces.Logging;
using Interfaces.SetupProcedures;
using SetupRST.Tools.Platform;

namespace SetupRST.Tools.SetupProcedures
{
    /// <summary>
    /// Installs the VMD driver on its controller, then, when WillInstallHsa, the HSA extension and
    /// component (their failure is a warning), and records the kit version in the registry. An
    /// exception it turns into an error code goes to the log.
    /// </summary>
    public class BaseSetupProcedure : IBaseSetupProcedure, IBaseSetupProcedureMethods
    {
        private readonly IDriverRepository _driverRepository;
        private readonly IInfRepository _infRepository;
        private readonly ISecureDirectory _workDirectory;
        private readonly IHardwareChecker _hardwareChecker;
        private readonly IDriverInstaller _driverInstaller;
        private readonly IRebootPendingApi _rebootPending;
        private readonly IRegistryApi _registryApi;
        private readonly Version _kitVersion;
        private readonly ILogger _logger;

        public BaseSetupProcedure(IDriverRepository driverRepository, IInfRepository infRepository,
            ISecureDirectory workDirectory, IHardwareChecker hardwareChecker, IDriverInstaller driverInstaller,
            IRebootPendingApi rebootPending, IRegistryApi registryApi, Version kitVersion, ILogger logger)
        {
            _driverRepository = driverRepository;
            _infRepository = infRepository;
            _workDirectory = workDirectory;
            _hardwareChecker = hardwareChecker;
            _driverInstaller = driverInstaller;
            _rebootPending = rebootPending;
            _registryApi = registryApi;
            _kitVersion = kitVersion;
            _logger = logger;
        }

        public bool WillInstallHsa { get; set; }

        /// <summary>
        /// Progress is 10 after loading, then the ranges 10-70 for VMD, 70-85 for the extension and
        /// 85-95 for the component; this method itself reports nothing above 95.
        /// </summary>
        public async Task<ISetupResult> RunSetup(IProgress<int> progress)
        {
            try
            {
                // Only SetupException is caught; any other exception from loading leaves RunSetup.
                await Task.Run(() =>
                {
                    if(!_driverRepository.VmdDriver.IsExtracted)
                    {
                        _driverRepository.LoadBundles(_workDirectory);
                    }

                    _infRepository.Load(_driverRepository);
                });
            }
            catch(SetupException ex)
            {
                _logger.Error(ex);
                return SetupResult.Failure(ex.ErrorCode);
            }

            progress.Report(10);
            // For VMD both the device check and forcing are on, so without a matching controller
            // the run fails with DriverInstallFailed.
            var result = await TryInstallDriver(_infRepository.VmdInfDocument, ProgressRelay.Range(progress, 10, 70), true, true);
            if(!result.IsSuccessful)
            {
                return result;
            }

            var warnings = new List<InternalErrorCode>();
            // HSA failures never stop the run: TryInstallHsa turns them into successful results
            // that carry HsaInstallationFailed.
            if(WillInstallHsa)
            {
                // The extension binds to the VMD controller and adds the component's device.
                warnings.AddRange((await TryInstallHsaExtension(_infRepository.HsaExtensionInfDocument, ProgressRelay.Range(progress, 70, 85))).Errors);
                // Installed without a device check, because its device only appears once the
                // extension is in place.
                warnings.AddRange((await TryInstallHsaComponent(_infRepository.HsaComponentInfDocument, ProgressRelay.Range(progress, 85, 95))).Errors);
            }

            // Written only after VMD succeeded, whatever the HSA warnings. GetVersionChange reads
            // it on the next run to tell upgrade from downgrade.
            await SetInstalledVersionRegistry();
            // Distinct, because the extension and the component both report the same
            // HsaInstallationFailed code.
            return new SetupResult(true, _rebootPending.IsRebootPending, warnings.Distinct());
        }

        public async Task<ISetupResult> TryInstallDriver(IInfDocument infDocument, IProgress<int> progress, bool forceOnDevice, bool checkDeviceExist)
        {
            try
            {
                // False here means no matching device, or the installer returned false; both map
                // to DriverInstallFailed.
                if(await InstallDriver(infDocument, progress, forceOnDevice, checkDeviceExist))
                {
                    return new SetupResult(true, _rebootPending.IsRebootPending);
                }

                return SetupResult.Failure(InternalErrorCode.DriverInstaller_DriverInstallFailed);
            }
            catch(SetupException ex)
            {
                _logger.Error(ex);
                return SetupResult.Failure(ex.ErrorCode);
            }
            catch(Exception ex)
            {
                _logger.Error(ex);
                return SetupResult.Failure(InternalErrorCode.Setup_InstallationFailed);
            }
        }

        public async Task<bool> InstallDriver(IInfDocument infDocument, IProgress<int> progress, bool forceOnDevice, bool checkDeviceExists)
        {
            // Checked before any progress is reported, so a missing device leaves progress
            // untouched.
            if(checkDeviceExists && !(await _hardwareChecker.GetMatchedDevicesAsync(infDocument.DeviceIds)).Any())
            {
                return false;
            }

            // 20 and 100 are relative to the range this progress was given.
            progress.Report(20);
            var installed = await _driverInstaller.InstallDriverAsync(infDocument, forceOnDevice);
            progress.Report(100);
            return installed;
        }

        public Task<ISetupResult> TrySetSystemOnBatteryRegistry(IInfDocument infDocument)
        {
            // SetSystemOnBatteryRegistry always throws, so this always logs a warning and returns
            // success carrying SystemBatteryRegistrySettingFailed.
            return TryOptional(() => SetSystemOnBatteryRegistry(infDocument), InternalErrorCode.SetupProcedure_SystemBatteryRegistrySettingFailed);
        }

        public Task SetSystemOnBatteryRegistry(IInfDocument infDocument)
        {
            throw new NotSupportedException("This setup sets no battery registry value.");
        }

        public Task<ISetupResult> TryInjectDriver(IInfDocument infDocument, IProgress<int> injectionProgress)
        {
            // InjectDriver always throws, so this always returns success carrying
            // DriverInjectionFailed as a warning.
            return TryOptional(() => InjectDriver(infDocument, injectionProgress), InternalErrorCode.SetupProcedure_DriverInjectionFailed);
        }

        public Task InjectDriver(IInfDocument infDocument, IProgress<int> injectionProgress)
        {
            throw new NotSupportedException("This setup does not inject the driver into recovery images.");
        }

        public Task<ISetupResult> TryInstallHsaComponent(IInfDocument hsaComponentInfDoc, IProgress<int> progress)
        {
            return TryInstallHsa(hsaComponentInfDoc, progress, false);
        }

        public Task<ISetupResult> TryInstallHsaExtension(IInfDocument hsaExtensionInfDoc, IProgress<int> progress)
        {
            return TryInstallHsa(hsaExtensionInfDoc, progress, true);
        }

        public Task SetInstalledVersionRegistry()
        {
            // Stored as text, e.g. 19.5.1.1040; GetVersionChange parses it back with
            // Version.TryParse.
            return Task.Run(() => _registryApi.SetValue(RegistryRootKeyName.LocalMachine,
                PlatformConfiguration.InstalledVersionKey, PlatformConfiguration.InstalledVersionValue, _kitVersion.ToString()));
        }

        private async Task<ISetupResult> TryInstallHsa(IInfDocument infDocument, IProgress<int> progress, bool checkDeviceExist)
        {
            var result = await TryInstallDriver(infDocument, progress, false, checkDeviceExist);
            // On failure the specific code and the reboot flag are dropped; only
            // HsaInstallationFailed remains, on a successful result.
            return result.IsSuccessful ? result : new SetupResult(true, false, new[] { InternalErrorCode.SetupProcedure_HsaInstallationFailed });
        }

        /// <summary>
        /// Catches every exception, including NotSupportedException, so an optional step never
        /// fails the setup.
        /// </summary>
        private async Task<ISetupResult> TryOptional(Func<Task> step, InternalErrorCode warning)
        {
            try
            {
                await step();
                return new SetupResult(true, false);
            }
            catch(Exception ex)
            {
                _logger.Warn(ex, warning.ToString());
                return new SetupResult(true, false, new[] { warning });
            }
        }
    }
}
