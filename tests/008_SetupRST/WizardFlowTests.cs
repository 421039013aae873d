/*
 * Runs the real setup wizard end to end through subclasses of CompositionRoot that replace only
 * the Windows-bound services, and drives it step by step through its view models' commands. Exit
 * codes are collected through the callback passed to the base constructor, and log lines are read
 * back from the wizard's log file. The tests cover the full VMD install path, a failed start
 * without devices, the -extractdrivers command line, the exit code chosen when closing from each
 * kind of step, and the license pages the loader requests for some cultures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Interfaces.Core;
using Interfaces.Core.Driver;
using Interfaces.Core.Hardware;
using Interfaces.Core.Inf;
using Interfaces.Core.Platform;
using Interfaces.Core.SystemApi;
using Interfaces.SetupProcedures;
using SetupRST;
using SetupRST.Tools;
using SetupRST.Tools.EmbeddedResource;
using SetupRST.Tools.Hardware;
using ViewModels.SetupSteps;
using Xunit;

namespace Pelravel.Tests.SetupRST
{
    public class WizardFlowTests
    {
        /// <summary>
        /// The wizard as the composition root joins it, with stand-ins for what only Windows has: the
        /// CIM device list (every device asked for is present, so the VMD controller is there), the
        /// service list (no pinning service), the OS check (a supported Windows) and the restart,
        /// which is never asked here. The driver install runs on the newdev stand-in.
        /// </summary>
        private class WizardOnThisMachine : CompositionRoot
        {
            /// <summary>
            /// exitCodes.Add is the exit callback, so every code the wizard exits with is appended
            /// in order.
            /// </summary>
            public WizardOnThisMachine(List<WindowsError> exitCodes) : base(exitCodes.Add)
            {
            }

            protected override IHardwareChecker CreateHardwareChecker() => new EveryDevicePresent();

            protected override IServiceApi CreateServiceApi() => new NoPinningService();

            protected override ISystemRestartApi CreateSystemRestartApi() => new NoRestart();

            /// <summary>
            /// The platform is still detected by the base factory; the wrapper overrides only
            /// IsPlatformSupported.
            /// </summary>
            protected override IPlatformConfiguration CreatePlatformConfiguration(IDriverRepository driverRepository,
                IInfRepository infRepository, ISecureDirectory workDirectory, IHardwareChecker hardwareChecker,
                IRegistryApi registryApi, Version kitVersion) => new SupportedWindows(base.CreatePlatformConfiguration(
                    driverRepository, infRepository, workDirectory, hardwareChecker, registryApi, kitVersion));
        }

        private class WizardWithoutDevices : WizardOnThisMachine
        {
            public WizardWithoutDevices(List<WindowsError> exitCodes) : base(exitCodes)
            {
            }

            /// <summary>
            /// Only the device checker changes, so every other replacement from the parent class
            /// stays in place.
            /// </summary>
            protected override IHardwareChecker CreateHardwareChecker() => new NoPnpDevices();
        }

        private class EveryDevicePresent : IHardwareChecker
        {
            public Task<IEnumerable<IDevice>> GetDevicesAsync() => Task.FromResult(Enumerable.Empty<IDevice>());
            public Task<IEnumerable<IDevice>> GetMatchedDevicesAsync(IEnumerable<string> deviceIds) => Task.FromResult(GetMatchedDevices(deviceIds));
            /// <summary>
            /// Returns one device per requested id, with that id as its only hardware id, so any id
            /// the wizard looks for matches. ToList turns the result into a single evaluated list.
            /// </summary>
            public IEnumerable<IDevice> GetMatchedDevices(IEnumerable<string> deviceIds) =>
                deviceIds.Select(id => new Device { DeviceId = id, HardwareIds = new[] { id }, CompatibleIds = new string[0] }).ToList();
            public bool IsNgsaM10Detected() => false;
        }

        private class NoPinningService : IServiceApi
        {
            public bool IsPinningServiceRunning() => false;
        }

        private class NoRestart : ISystemRestartApi
        {
            public bool RestartSystem() => false;
        }

        /// <summary>
        /// The platform as the wizard detects it, but on a Windows that meets the VMD driver's target OS.
        /// </summary>
        private class SupportedWindows : IPlatformConfiguration
        {
            private readonly IPlatformConfiguration _detected;
            public SupportedWindows(IPlatformConfiguration detected) => _detected = detected;
            public bool IsVmdSupported => _detected.IsVmdSupported;
            /// <summary>
            /// The only member not forwarded to the detected configuration.
            /// </summary>
            public bool IsPlatformSupported => true;
            public VersionChange VersionChange => _detected.VersionChange;
            public void DetectPlatformConfiguration() => _detected.DetectPlatformConfiguration();
            public bool CheckDeviceSupport(IInfDocument infDocument) => _detected.CheckDeviceSupport(infDocument);
        }

        /// <summary>
        /// The lines the wizard's logger has written since it was created.
        /// </summary>
        private static string[] LoggedByThisRun(CompositionRoot root)
        {
            // Wizard instances in the same folder share this log file, so lines from earlier runs
            // come first. Taking from the last "Logging initiated" line keeps only this run. If no
            // such line exists, FindLastIndex returns -1 and Skip(-1) keeps every line.
            var lines = LoggerTests.ReadLines(Path.Combine(root.Logger.LogPath, "SetupRST.log"));
            return lines.Skip(Array.FindLastIndex(lines, line => line.Contains("Logging initiated"))).ToArray();
        }

        [Fact]
        public async Task WizardGoesFromWelcomeThroughTheLicenseToTheDriverInstallAndItsFinish()
        {
            var exitCodes = new List<WindowsError>();
            using(var machine = new MachineFolder())
            using(var wizard = new WizardOnThisMachine(exitCodes))
            {
                // The empty newdev.reboot file is placed in the machine folder before anything
                // runs; the install later records its work in newdev.txt in the same folder.
                File.WriteAllText(Path.Combine(machine.Folder, "newdev.reboot"), "");
                var main = wizard.MainViewModel;
                var shown = new List<string>();
                // Subscribing before StartAsync records every step, the welcome step included.
                main.PropertyChanged += (sender, e) =>
                {
                    if(e.PropertyName == nameof(main.CurrentStep))
                    {
                        shown.Add(main.CurrentStep.DataTemplate);
                    }
                };

                await wizard.StartAsync();
                ((WelcomeStepViewModel)main.CurrentStep).NextCommand.Execute(null);
                // Each cast throws InvalidCastException if the wizard is on another step, so the
                // casts also check the step order.
                var license = (LicenseStepViewModel)main.CurrentStep;
                Assert.Contains("License text placeholder", license.LicenseContent);
                license.IsLicenseAccepted = true;
                Assert.True(license.IsNextEnabled);
                license.NextCommand.Execute(null);
                // Accepting the license and moving on sets the mode to VmdComponents.
                Assert.Equal(SetupMode.VmdComponents, wizard.SetupConfig.ConfiguredMode);

                // Back from the driver note builds a new license step, so the acceptance is gone.
                ((DriverSetupWarningNoteViewModel)main.CurrentStep).BackCommand.Execute(null);
                var freshLicense = (LicenseStepViewModel)main.CurrentStep;
                Assert.NotSame(license, freshLicense);
                // The rebuilt license step starts unaccepted, so Next stays disabled until
                // acceptance is set again.
                Assert.False(freshLicense.IsNextEnabled);
                freshLicense.IsLicenseAccepted = true;
                freshLicense.NextCommand.Execute(null);
                ((DriverSetupWarningNoteViewModel)main.CurrentStep).NextCommand.Execute(null);
                ((UserInterfaceRequestViewModel)main.CurrentStep).NextCommand.Execute(null);

                // The install runs asynchronously. This loop polls every 100 ms for at most 300
                // rounds, about 30 seconds, and leaves a timeout to show up in the step order
                // assertion below.
                for(var waited = 0; !(main.CurrentStep is FinishSetupViewModel) && waited < 300; waited++)
                {
                    await Task.Delay(100);
                }

                // The license step and the warning note appear twice because of the Back step,
                // followed by the request, progress and finish steps.
                Assert.Equal(new[]
                {
                    "WelcomeViewDataTemplate", "LicenseViewDataTemplate", "DriverSetupWarningNoteDataTemplate",
                    "LicenseViewDataTemplate", "DriverSetupWarningNoteDataTemplate", "UserInterfaceRequestDataTemplate",
                    "SetupProgressDataTemplate", "FinishSetupDataTemplate"
                }, shown);
                Assert.True(wizard.SetupConfig.IsUiInstallationScheduled);
                // The VMD driver goes onto its controller (DIIRFLAG_FORCE_INF), then the two HSA packages.
                var installed = File.ReadAllLines(Path.Combine(machine.Folder, "newdev.txt")).Select(line => line.Split('\t')).ToArray();
                // Each newdev.txt line is split on tabs; the first field is compared together with
                // the file name taken from the second field. The order of the lines is the install
                // order.
                Assert.Equal(new[] { "2 VmdDriver.inf", "0 HsaExtension.inf", "0 HsaComponent.inf" },
                    installed.Select(line => line[0] + " " + Path.GetFileName(line[1])));
                // The first installed INF is opened from the path recorded for it.
                Assert.Contains("VMD storage controller", File.ReadAllText(installed[0][1]));
                main.CloseCommand.Execute(null);
                // Close and then Yes on the finish step exits once with SUCCESS_REBOOT_REQUIRED.
                main.YesCommand.Execute(null);
                Assert.Equal(new[] { WindowsError.SUCCESS_REBOOT_REQUIRED }, exitCodes.ToArray());
                // Only lines containing "Setup " are kept, and the third '|'-separated field of
                // each, trimmed, is the message.
                Assert.Equal(new[] { "Setup mode VmdComponents", "Setup exits with SUCCESS_REBOOT_REQUIRED" },
                    LoggedByThisRun(wizard).Where(line => line.Contains("Setup ")).Select(line => line.Split('|')[2].Trim()));
            }
        }

        [Fact]
        public async Task WithoutADeviceForTheVmdDriverTheWizardEndsOnTheFailureStep()
        {
            using(var wizard = new WizardWithoutDevices(new List<WindowsError>()))
            {
                await wizard.StartAsync();
                // Even with IsPlatformSupported forced to true, having no devices ends the start
                // on the failure step. That step shows the single user-facing message for
                // Setup_PlatformNotSupported.
                Assert.Equal(new[] { new ErrorCodesHandler().GetUserFriendlyMessage(InternalErrorCode.Setup_PlatformNotSupported) },
                    ((SetupFailedViewModel)wizard.MainViewModel.CurrentStep).ErrorMessages);
            }
        }

        /// <summary>
        /// SetupRST.exe -extractdrivers &lt;folder&gt;, run twice into the same folder, then without the folder.
        /// </summary>
        [Fact]
        public async Task ExtractDriversFillsTheFolderEachTimeAndFailsWithoutIt()
        {
            // The folder is not created before the first run.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var exitCodes = new List<WindowsError>();
            string[] log = null;
            // Three separate program instances, each appending its exit code to the same list.
            foreach(var args in new[] { new[] { "-extractdrivers", folder }, new[] { "-extractdrivers", folder }, new[] { "-extractdrivers" } })
            {
                using(var program = new WizardOnThisMachine(exitCodes))
                {
                    // RunCommandLineAsync returns true for all three runs, including the one that
                    // fails.
                    Assert.True(await program.RunCommandLineAsync(args));
                    // Only the last run's log lines are kept after the loop, and that is the run
                    // without the folder.
                    log = LoggedByThisRun(program);
                }
            }

            Assert.Equal(new[] { WindowsError.SUCCESS, WindowsError.SUCCESS, WindowsError.INSTALL_FAILURE }, exitCodes.ToArray());
            // After two extractions into the same folder, the whole tree holds exactly the three
            // INF files.
            Assert.Equal(new[] { "HsaComponent.inf", "HsaExtension.inf", "VmdDriver.inf" },
                Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(name => name));
            Assert.Contains(log, line => line.Contains("Setup error code CommandLineParser_MissingArgument"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task ClosingExitsWithTheCodeOfTheCurrentStep()
        {
            var exitCodes = new List<WindowsError>();
            using(var wizard = new WizardOnThisMachine(exitCodes))
            {
                var main = wizard.MainViewModel;
                await wizard.StartAsync();

                // On the welcome step closing asks first; No stays, Yes exits as cancelled by the user.
                main.CloseCommand.Execute(null);
                // Closing on the welcome step opens a dialog instead of exiting at once.
                Assert.True(main.IsCloseDialogOpened);
                main.NoCommand.Execute(null);
                // No closes the dialog without recording any exit code.
                Assert.Empty(exitCodes);
                main.CloseCommand.Execute(null);
                main.YesCommand.Execute(null);

                // The router is moved straight to a step, bypassing the wizard's own flow.
                wizard.Router.MoveToStep(wizard.Router.FinishViewModel);
                main.CloseCommand.Execute(null);
                // On the finish step, Close alone has already exited once before Yes is pressed.
                // The final list shows that Yes adds no second code.
                Assert.Single(exitCodes);
                main.YesCommand.Execute(null);

                wizard.Router.MoveToStep(wizard.Router.FinishWithoutRestartViewModel);
                ((FinishWithoutRestartSetupViewModel)main.CurrentStep).OkCommand.Execute(null);

                // The error step's Quit exits with INSTALL_FAILURE.
                wizard.Router.MoveToErrorStep(new InvalidOperationException());
                ((SetupFailedViewModel)main.CurrentStep).QuitCommand.Execute(null);

                // One code for each closing step, in order: cancel on welcome, reboot required on
                // finish, success on the finish without restart, and failure on the error step.
                Assert.Equal(new[]
                {
                    WindowsError.INSTALL_USEREXIT, WindowsError.SUCCESS_REBOOT_REQUIRED, WindowsError.SUCCESS,
                    WindowsError.INSTALL_FAILURE
                }, exitCodes.ToArray());
            }
        }

        /// <summary>
        /// For Chinese and Norwegian the loader asks for its page without checking that it exists.
        /// </summary>
        [Theory]
        [InlineData("zh-TW", "(zh-Hant)")]
        [InlineData("zh-CN", "(zh-Hans)")]
        [InlineData("nb-NO", "(no)")]
        public async Task TheWizardCarriesTheLicensePagesTheLoaderAsksForUnchecked(string uiCulture, string page)
        {
            // The UI culture belongs to the thread and is restored in finally, so later tests on
            // this thread keep their culture.
            var previous = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(uiCulture);
            try
            {
                // Loads the license from the assembly that holds CompositionRoot.
                var loader = new LicenseLoader(new EmbeddedResourceExtractor(typeof(CompositionRoot).Assembly));
                await loader.LoadLicenseAsync();
                // The loaded content must contain the page marker expected for this culture.
                Assert.Contains(page, loader.LicenseContent);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }
    }
}
