/*
 * Runs the diagnose pieces against the real registry and file services, with a per-instance temp
 * folder removed on Dispose. Dump collection uses four collectors. With the OneSettings key
 * deleted, the zip holds only the other three results, and the failure is logged as an error.
 * Problem detectors are checked for reporting, omission in production mode and repair.
 * ProblemResolvingWindowViewModel runs detectors over a fake service controller and splits their
 * problems into resolved and unresolved lists.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.ServiceProcess;
using DorsaTo.ViewModels.Windows;
using Microsoft.Win32;
using MvaAppApiShared.Info;
using MvaAppApiShared.Settings;
using MvaAppNetFrameworkShared.Models;
using MvaAppNetFrameworkShared.Services;
using MvaAppNetFrameworkShared.Services.Diagnose;
using MvaAppNetFrameworkShared.Services.Diagnose.DumpCollectors;
using MvaAppNetFrameworkShared.Services.Diagnose.ProblemDetectors;
using MvaAppNetFrameworkShared.Services.WindowsServices;
using MvaAppShared;
using MvaAppShared.Helpers;
using MvaAppShared.Logging;
using Xunit;

namespace Pelravel.Tests.MvaAppShared
{
    public class DiagnoseTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly RegistryService _registryService = new RegistryService();
        private readonly FileService _fileService = new FileService();

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void CollectDumpsZipsTheRegistryDumpsAndLogsTheCollectorThatFails()
        {
            // Puts a known value under the speech access key so the speech dump has content to
            // find.
            _registryService.SetValue(RegistryHive.LocalMachine, RegistryConsts.VoiceActivationAccessKeyPath + @"\Diagnose", "Probe", "speech", RegistryValueKind.String);
            // Creates a capture endpoint key so the MMDevices collector has a subtree to export.
            _registryService.SetValue(RegistryHive.LocalMachine, RegistryConsts.CaptureMMDevices + @"\{0.0.1.00000000}", "DeviceState", 1, RegistryValueKind.DWord);
            // Without this key the OneSettings collector fails, which is the failure the test
            // expects to see logged.
            _registryService.DeleteKey(RegistryHive.LocalMachine, MvaConsts.OneSettingsKeyPath);
            var loggerService = new RecordingLoggerService();
            IDumpCollector[] collectors =
            {
                new SpeechOneCoreRegsCollector(_fileService, _registryService),
                new OneSettingsCollector(_fileService, _registryService),
                new MMDevicesAudioRegsCollector(_fileService, _registryService),
                new EnableLuaStatusCollector(_fileService, new KnownRegsHandler(_registryService))
            };
            // The service gets the collectors in this order, and DumpCollectorsNames is expected
            // to report them in the same order.
            var service = new DumpCollectorService(collectors, new ZipService(), _fileService, new TaskService(), loggerService);
            var zipPath = Path.Combine(_folder, "Mva_Dumps.zip");
            // The zip file is written inside this folder.
            Directory.CreateDirectory(_folder);

            // Blocks until every collector has run and the zip is written.
            service.CollectDumpsAsync(zipPath).Wait();

            Assert.Equal(collectors.Select(x => x.Name), service.DumpCollectorsNames);
            var unzippedPath = Path.Combine(_folder, "unzipped");
            ZipFile.ExtractToDirectory(zipPath, unzippedPath);
            // Only three files are present, because the failing OneSettings collector adds
            // nothing. Paths are made relative, given forward slashes and sorted, so the check
            // does not depend on the platform's separator or on enumeration order.
            Assert.Equal(
                new[] { "EnableLUA status/EnableLUA.txt", "MMDevices capture registry/MMDevices capture registry.reg", "Speech OneCore registry/Speech OneCore registry.reg" },
                Directory.GetFiles(unzippedPath, "*", SearchOption.AllDirectories).Select(x => x.Substring(unzippedPath.Length + 1).Replace('\\', '/')).OrderBy(x => x));
            var speechText = File.ReadAllText(Path.Combine(unzippedPath, "Speech OneCore registry", "Speech OneCore registry.reg"));
            // The export uses the standard .reg text header, followed by the planted value in
            // "name"="value" form.
            Assert.StartsWith("Windows Registry Editor Version 5.00", speechText);
            Assert.Contains("\"Probe\"=\"speech\"", speechText);
            // The failing collector is reported as an Error message naming OneSettings rather than
            // aborting the run.
            Assert.Contains(loggerService.Messages, x => x.Severity == MessageSeverity.Error && x.Message.Contains("OneSettings"));
        }

        [Fact]
        public void EnableLuaDetectorReportsResolvesAndAsksForAnOsRestart()
        {
            // EnableLUA starts off, which is the problem this detector looks for.
            var knownRegsHandler = new KnownRegsHandler(_registryService) { EnableLUA = false };
            var detector = new EnableLuaProblemDetector(knownRegsHandler);
            var context = new ProblemDetectionContext();

            Assert.False(detector.ShouldBeOmmited(context));
            // Exactly one error is reported while EnableLUA is off.
            Assert.Single(detector.GetErrors(context));
            Assert.True(detector.CanResolveProblem);

            // The repair turns EnableLUA back on, so detection then finds nothing.
            detector.TryResolveProblem(context);

            Assert.Empty(detector.GetErrors(context));
            Assert.True(knownRegsHandler.EnableLUA);
            Assert.True(detector.IsOsRestartNeededAfterRepair);
        }

        [Fact]
        public void MissingMvaExtensionIsReportedFromTheDriversAndCannotBeResolved()
        {
            var detector = new IntelMvaExtensionNotInstalledProblemDetector();
            // Only the audio bus driver is present, so the detector reports one missing-extension
            // error.
            var context = new ProblemDetectionContext { Drivers = new[] { new Driver { PublishedName = "oem3.inf", OriginalName = "intcaudiobus.inf" } } };

            Assert.Single(detector.GetErrors(context));
            Assert.False(detector.CanResolveProblem);

            // Append returns a new sequence, so it is assigned back; once IntcMvaExt.inf is
            // present there is no error.
            context.Drivers = context.Drivers.Append(new Driver { PublishedName = "oem7.inf", OriginalName = "IntcMvaExt.inf" });
            Assert.Empty(detector.GetErrors(context));
        }

        [Fact]
        public void LanguageAndLocaleMapDetectorsReportAMismatchAndAreOmittedInProductionMode()
        {
            var holder = new MvaApplicationInfoHolder();
            var appsConfigService = new AppsConfigService(
                new AarConfigService(_registryService, _fileService, holder, Path.Combine(_folder, "AarConfig.json")),
                new AppsRegCleaner(_registryService, holder));
            // Deleting the locale map key leaves en-US as its only entry after AddLocale.
            _registryService.DeleteKey(RegistryHive.LocalMachine, MvaConsts.VaLocaleMapKeyPath);
            var vaLocaleMapService = new VaLocaleMapService(_registryService);
            vaLocaleMapService.AddLocale(new CultureInfo("en-US"));
            var languagesDetector = new TestAppsLanguagesConfigurationProblemDetector(appsConfigService);
            var localeMapDetector = new AppConfigurationToVaLocaleMapProblemDetector(vaLocaleMapService);
            var context = new ProblemDetectionContext
            {
                AppConfigurationContext = new AppConfigurationContext
                {
                    UseProductionApps = false,
                    AppsConfiguration = new[] { configuration(new MvaApplicationOneInfo(), "en-US"), configuration(new MvaApplicationTwoInfo(), "de-DE") }
                }
            };

            Assert.False(languagesDetector.ShouldBeOmmited(context));
            // Both errors list the languages as given: en-US first, de-DE second.
            Assert.Equal(new[] { "Test apps use different languages: en-US, de-DE" }, languagesDetector.GetErrors(context));
            Assert.Equal(new[] { "Language de-DE is not in the voice activation locale map" }, localeMapDetector.GetErrors(context));

            // The languages repair writes the first app's language for every app and reads it back.
            languagesDetector.TryResolveProblem(context);
            // After the repair both models are en-US, and since en-US is in the locale map that
            // detector's error goes too.
            Assert.Empty(languagesDetector.GetErrors(context));
            Assert.Equal(2, context.AppConfigurationContext.AppsConfiguration.Count(x => x.Model.CultureInfo.Name == "en-US"));
            Assert.Empty(localeMapDetector.GetErrors(context));

            // With production apps, both detectors are omitted.
            context.AppConfigurationContext = new AppConfigurationContext { UseProductionApps = true };
            Assert.True(languagesDetector.ShouldBeOmmited(context));
            Assert.True(localeMapDetector.ShouldBeOmmited(context));
        }

        [Fact]
        public void ServicesRepairStartsAStoppedServiceAndTheRunGoesOnPastOneThatFailsToStart()
        {
            // The fake holds a status per service name and a set of disabled names.
            var controller = new FakeWindowsServiceController();
            // The AAR service is stopped and disabled, while the Intel audio service is stopped
            // but not disabled.
            controller.Services["AarSvc_1a2b"] = ServiceControllerStatus.Stopped;
            controller.Services[MvaConsts.IntelAudioServiceName] = ServiceControllerStatus.Stopped;
            controller.Disabled.Add("AarSvc_1a2b");
            var aarServiceHandler = new AarServiceHandler(controller, new TaskService());
            IProblemDetector[] detectors =
            {
                new WindowsServicesProblemDetector(new IWindowsServiceHandler[] { aarServiceHandler, new IntelAudioServiceHandler(controller, new TaskService(), _registryService) }),
                new IntelMvaExtensionNotInstalledProblemDetector()
            };
            // The AAR handler is passed both inside the services detector and on its own.
            var viewModel = new ProblemResolvingWindowViewModel(new RecordingLoggerService(), new ProblemDetectorsCollection(detectors), aarServiceHandler, null);

            // Runs every detector and repair in turn; the AAR failure does not stop the later
            // detector from being reported.
            viewModel.ResolveProblems(new ProblemDetectionContext());

            // The Intel audio service was started by the repair.
            Assert.Equal(ServiceControllerStatus.Running, controller.Services[MvaConsts.IntelAudioServiceName]);
            Assert.Equal(new[] { "Intel Audio Service is not running" }, viewModel.ResolvedProblemsSource);
            // AAR stays unresolved because it is disabled, and the MVA extension problem is listed
            // after it because that detector cannot resolve problems.
            Assert.Equal(new[] { "AAR Service is not running", $"Intel MVA extension ({MvaConsts.IntelMvaExtensionInfName}) is not installed" }, viewModel.NotResolvedProblemsSource);
        }

        /// <summary>
        /// Every app gets the same model name and GUID, so only the language differs between
        /// configurations.
        /// </summary>
        private static MvaAppConfiguration configuration(IMvaAppInfo application, string language) =>
            new MvaAppConfiguration
            {
                Application = application,
                Model = new KeywordActivationModel { DisplayName = "Computer", Guid = "{85b9442f-d3b6-491b-8fcf-f36847f70ce1}", CultureInfo = new CultureInfo(language) }
            };

        /// <summary>
        /// Logger service that queues every message; the concurrent queue tolerates messages logged
        /// from more than one thread.
        /// </summary>
        private class RecordingLoggerService : ILoggerService
        {
            public ConcurrentQueue<LogMessage> Messages { get; } = new ConcurrentQueue<LogMessage>();

            public void Log(string message, MessageSeverity severity = MessageSeverity.Info) => Log(new LogMessage(message, severity));

            public void Log(LogMessage message) => Messages.Enqueue(message);
        }
    }
}
