/*
 * Builds the apps configuration services directly over the real RegistryService and FileService,
 * with the AAR config file in a per-instance temp folder. The first test sets up a test-mode
 * configuration, then a production one. It checks the file, the forced-use flag, the removed
 * registry registration and what GetAppsConfiguration returns. The second test covers the models
 * validator, including when it logs. The third test checks how EnableLUA maps onto its registry
 * value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using MvaAppApiShared.Info;
using MvaAppApiShared.Services;
using MvaAppApiShared.Settings;
using MvaAppNetFrameworkShared.Models;
using MvaAppNetFrameworkShared.Services;
using MvaAppShared.Helpers;
using MvaAppShared.Logging;
using Xunit;

namespace Pelravel.Tests.MvaAppShared
{
    public class AppsConfigurationTests : IDisposable
    {
        /// <summary>
        /// A GUID folder name gives each test instance its own folder, since xUnit creates a new
        /// instance per test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly RegistryService _registryService = new RegistryService();

        public void Dispose()
        {
            // Not every test creates the folder, so deletion is guarded; true removes the JSON
            // file with it.
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void TestModeWritesAndForcesTheConfigurationAndProductionModeClearsTheForcing()
        {
            var holder = new MvaApplicationInfoHolder();
            // The config file path is inside the temp folder, so writes stay there.
            var aarConfigService = new AarConfigService(_registryService, new FileService(), holder, Path.Combine(_folder, "AarConfig.json"));
            var appsConfigService = new AppsConfigService(aarConfigService, new AppsRegCleaner(_registryService, holder));
            // A separate handler over the same registry, used only to observe UseAarConfigFile
            // from outside the config service.
            var knownRegsHandler = new KnownRegsHandler(_registryService);
            // Plants an old Model value under app two's package family key, which the new
            // configuration is expected to remove.
            var staleRegistration = $@"{RegistryConsts.SignalDetectionConfigurationsKeyPath}\{MvaConsts.MvaApplicationTwoPackageFamilyName}";
            _registryService.SetValue(RegistryHive.LocalMachine, staleRegistration, "Model", "old", RegistryValueKind.String);
            var helper = new KeywordActivationModelHelper();
            // The last Cortana model and the first general model are used, both given LCID 1031
            // (German) so the stored culture can be checked on read-back.
            var cortanaModel = helper.CortanaKeywordActivationModels.Last();
            var appTwoModel = helper.KeywordActivationModels.First();
            var german = new CultureInfo(1031, false);
            cortanaModel.CultureInfo = german;
            appTwoModel.CultureInfo = german;

            appsConfigService.SetupNewConfiguration(new AppConfigurationContext()
            {
                AppsConfiguration = new List<MvaAppConfiguration>
                {
                    new MvaAppConfiguration() { Application = new CortanaAppInfo(), Model = cortanaModel },
                    new MvaAppConfiguration() { Application = new MvaApplicationTwoInfo(), Model = appTwoModel }
                }
            });

            Assert.True(File.Exists(aarConfigService.AarConfigFilePath));
            Assert.True(aarConfigService.IsAarConfigUseForced);
            Assert.True(knownRegsHandler.UseAarConfigFile);
            // The stale value is gone once test mode is set up.
            Assert.Null(_registryService.GetValue(RegistryHive.LocalMachine, staleRegistration, "Model"));
            var context = appsConfigService.GetAppsConfiguration();
            Assert.False(context.UseProductionApps);
            var apps = context.AppsConfiguration.ToArray();
            Assert.Equal(2, apps.Length);
            Assert.IsType<CortanaAppInfo>(apps[0].Application);
            Assert.IsType<MvaApplicationTwoInfo>(apps[1].Application);
            // Apps come back in the order they were set up, with their model GUIDs.
            Assert.Equal(new[] { cortanaModel.Guid, appTwoModel.Guid }, apps.Select(x => x.Model.Guid));
            Assert.Equal(appTwoModel.DisplayName, apps[1].Model.DisplayName);
            // The culture survives the write and read as LCID 1031.
            Assert.All(apps, x => Assert.Equal(1031, x.Model.CultureInfo.LCID));

            // Switching to production apps with no apps list is expected to undo the forcing.
            appsConfigService.SetupNewConfiguration(new AppConfigurationContext() { UseProductionApps = true });

            Assert.False(aarConfigService.IsAarConfigUseForced);
            Assert.False(knownRegsHandler.UseAarConfigFile);
            context = appsConfigService.GetAppsConfiguration();
            Assert.True(context.UseProductionApps);
            // Production mode reports no apps list at all rather than an empty one.
            Assert.Null(context.AppsConfiguration);
        }

        [Fact]
        public void ValidatorRejectsAnEmptyListAMissingModelAndMixedLanguages()
        {
            // Records log messages in a list so the validator's logging can be counted.
            var logger = new ListLoggerService();
            var validator = new ModelsConfigValidator(logger);
            var english = new MvaAppConfiguration()
            {
                Application = new MvaApplicationOneInfo(),
                Model = new KeywordActivationModel() { DisplayName = "a", Guid = "{1}", CultureInfo = new CultureInfo(1033, false) }
            };
            var german = new MvaAppConfiguration()
            {
                Application = new MvaApplicationTwoInfo(),
                Model = new KeywordActivationModel() { DisplayName = "b", Guid = "{2}", CultureInfo = new CultureInfo(1031, false) }
            };
            var noModel = new MvaAppConfiguration() { Application = new MvaApplicationThreeInfo() };

            // A single app with a model is valid and logs nothing.
            Assert.True(validator.ValidateModelsConfiguration(new[] { english }, true));
            Assert.Empty(logger.Messages);
            // Empty, null, a missing model and mixed LCIDs (1033 with 1031) each fail and log one
            // message, four in all.
            Assert.False(validator.ValidateModelsConfiguration(new MvaAppConfiguration[0], true));
            Assert.False(validator.ValidateModelsConfiguration(null, true));
            Assert.False(validator.ValidateModelsConfiguration(new[] { english, noModel }, true));
            Assert.False(validator.ValidateModelsConfiguration(new[] { english, german }, true));
            Assert.Equal(4, logger.Messages.Count);
            // With false as the second argument the same invalid input still fails, but the count
            // stays at 4, so nothing is logged.
            Assert.False(validator.ValidateModelsConfiguration(new[] { english, german }, false));
            Assert.Equal(4, logger.Messages.Count);
        }

        [Fact]
        public void EnableLuaIsReadAndWrittenAsTheEnableLuaValue()
        {
            var knownRegsHandler = new KnownRegsHandler(_registryService);

            // False is stored as EnableLUA = 0, and true as 1.
            knownRegsHandler.EnableLUA = false;
            Assert.Equal(0, _registryService.GetValue(RegistryHive.LocalMachine, RegistryConsts.EnableLuaKey, "EnableLUA"));
            Assert.False(knownRegsHandler.EnableLUA);

            knownRegsHandler.EnableLUA = true;
            Assert.Equal(1, _registryService.GetValue(RegistryHive.LocalMachine, RegistryConsts.EnableLuaKey, "EnableLUA"));
            Assert.True(knownRegsHandler.EnableLUA);
        }
    }

    /// <summary>
    /// Logger service that appends every message to Messages; the string overload wraps the text in
    /// a LogMessage, with Info as the default severity.
    /// </summary>
    internal class ListLoggerService : ILoggerService
    {
        public List<LogMessage> Messages { get; } = new List<LogMessage>();

        public void Log(string message, MessageSeverity severity = MessageSeverity.Info) => Log(new LogMessage(message, severity));

        public void Log(LogMessage message) => Messages.Add(message);
    }
}
