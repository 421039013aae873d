/*
 * Works out whether the machine can take the kit and how the kit version relates to an installed
 * one. DetectPlatformConfiguration is the single entry point: it reads the installed version from
 * the registry, makes sure the bundles are extracted, loads the INF documents, then checks the OS
 * and the hardware against the VMD INF. The three properties stay at their defaults until it has
 * run.
 */
using System;
using System.Linq;
using Interfaces.Core;
using Interfaces.Core.Driver;
using Interfaces.Core.Hardware;
using Interfaces.Core.Inf;
using Interfaces.Core.Platform;
using Interfaces.Core.SystemApi;
using Interfaces.SetupProcedures;

namespace SetupRST.Tools.Platform
{
    /// <summary>
    /// Detection loads the VMD driver's INF (extracting the bundles into the work directory if needed):
    /// the VMD controller is supported when a present PnP device matches its device ids, and the
    /// platform when Windows meets its target OS. The installed version is the registry value that
    /// the base procedure writes.
    /// </summary>
    public class PlatformConfiguration : IPlatformConfiguration
    {
        /// <summary>
        /// Read under LocalMachine.
        /// </summary>
        public const string InstalledVersionKey = @"SOFTWARE\PELRAVEL\SetupRST";
        public const string InstalledVersionValue = "Version";

        /// <summary>
        /// Read for the real Windows version numbers.
        /// </summary>
        private const string _windowsVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        private readonly IDriverRepository _driverRepository;
        private readonly IInfRepository _infRepository;
        private readonly ISecureDirectory _workDirectory;
        private readonly IHardwareChecker _hardwareChecker;
        private readonly IRegistryApi _registryApi;
        private readonly Version _kitVersion;

        public PlatformConfiguration(IDriverRepository driverRepository, IInfRepository infRepository,
            ISecureDirectory workDirectory, IHardwareChecker hardwareChecker, IRegistryApi registryApi, Version kitVersion)
        {
            _driverRepository = driverRepository;
            _infRepository = infRepository;
            _workDirectory = workDirectory;
            _hardwareChecker = hardwareChecker;
            _registryApi = registryApi;
            _kitVersion = kitVersion;
        }

        public bool IsVmdSupported { get; private set; }
        public bool IsPlatformSupported { get; private set; }
        public VersionChange VersionChange { get; private set; }

        public void DetectPlatformConfiguration()
        {
            // Computed before extraction and doesn't depend on it.
            VersionChange = GetVersionChange();
            // Only the VMD bundle is checked; LoadBundles extracts all three, which Load then
            // needs.
            if(!_driverRepository.VmdDriver.IsExtracted)
            {
                _driverRepository.LoadBundles(_workDirectory);
            }

            _infRepository.Load(_driverRepository);
            IsPlatformSupported = IsOsSupported(_infRepository.VmdInfDocument.TargetOsVersion);
            IsVmdSupported = CheckDeviceSupport(_infRepository.VmdInfDocument);
        }

        /// <summary>
        /// Public so any INF document, not only the VMD one, can be checked against present
        /// devices.
        /// </summary>
        public bool CheckDeviceSupport(IInfDocument infDocument)
        {
            return _hardwareChecker.GetMatchedDevices(infDocument.DeviceIds).Any();
        }

        private VersionChange GetVersionChange()
        {
            // A missing value, or one that is not a string, means a clean install.
            var installed = _registryApi.GetValue(RegistryRootKeyName.LocalMachine, InstalledVersionKey, InstalledVersionValue) as string;
            if(installed == null)
            {
                return VersionChange.Clean;
            }

            // Note that System.Version treats "1.2" and "1.2.0" as different, with "1.2" lower, so
            // that pair is an upgrade, not Unknown.
            if(!Version.TryParse(installed, out var installedVersion) || installedVersion == _kitVersion)
            {
                return VersionChange.Unknown;
            }

            // Installed 1.2.0 against kit 1.3.0 gives Upgrade; installed 1.4.0 gives Downgrade.
            return installedVersion < _kitVersion ? VersionChange.Upgrade : VersionChange.Downgrade;
        }

        /// <summary>
        /// The version is read from the registry, because Environment.OSVersion reports 6.2 to
        /// programs without a compatibility manifest.
        /// </summary>
        private bool IsOsSupported(IInfTargetOsVersion target)
        {
            // Maps the OS bitness onto the two architectures the INF decoration can name.
            var architecture = Environment.Is64BitOperatingSystem ? InfTargetOsArch.amd64 : InfTargetOsArch.x86;
            if(Environment.OSVersion.Platform != PlatformID.Win32NT
               || (target.Architecture != InfTargetOsArch.any && target.Architecture != architecture))
            {
                return false;
            }

            // Missing values default to 0; CurrentBuildNumber is stored as text, and
            // Convert.ToInt32 parses it.
            var windows = new Version(
                Convert.ToInt32(_registryApi.GetValue(RegistryRootKeyName.LocalMachine, _windowsVersionKey, "CurrentMajorVersionNumber", 0)),
                Convert.ToInt32(_registryApi.GetValue(RegistryRootKeyName.LocalMachine, _windowsVersionKey, "CurrentMinorVersionNumber", 0)),
                Convert.ToInt32(_registryApi.GetValue(RegistryRootKeyName.LocalMachine, _windowsVersionKey, "CurrentBuildNumber", "0")));
            // Only major, minor and build are compared. A target of 10.0 build 17763 needs
            // 10.0.17763, which 10.0.19045 meets; a target with no numbers needs 0.0.0 and always
            // passes.
            return windows >= new Version(target.MajorVersion ?? 0, target.MinorVersion ?? 0, target.BuildNumber ?? 0);
        }
    }
}
