/*
 * Exercises four shared services: registry-backed logging switches, a parser for driver-listing
 * text, a folder zipper and per-app privacy settings. The registry tests share one RegistryService
 * and read HKLM values back directly to confirm what the handlers wrote, so they change machine
 * state and need write access to HKLM. The zip test builds its files under the temp folder and
 * removes them in finally.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Win32;
using MvaAppNetFrameworkShared.Services;
using MvaAppNetFrameworkShared.Services.Logging;
using MvaAppShared.Helpers;
using Xunit;

namespace Pelravel.Tests.MvaAppShared
{
    public class SharedServicesTests
    {
        private readonly RegistryService _registryService = new RegistryService();

        [Fact]
        public void LoggingSwitchesTurnTheirRegistryValuesOnAndOff()
        {
            // Each entry pairs a handler with the key and value it is expected to toggle, so both
            // handlers go through the same enable-then-disable check.
            var switches = new (ILogsHandler Handler, string KeyPath, string ValueName)[]
            {
                (new IntelKeywordDetectorAdapterHandler(_registryService), RegistryConsts.IntelKeywordDetectorAdapter, MvaConsts.IntelKeywordDetectorAdapterLoggingValueName),
                (new SecondStageDumpsHandler(_registryService), RegistryConsts.OedParameters, MvaConsts.SecondStageRawDumpsValueName)
            };

            foreach (var (handler, keyPath, valueName) in switches)
            {
                handler.EnableLogging();
                // Enabling must leave the value at 1 and disabling at 0, and IsLoggingEnabled must
                // agree with each.
                Assert.Equal(1, _registryService.GetValue(RegistryHive.LocalMachine, keyPath, valueName));
                Assert.True(handler.IsLoggingEnabled);

                handler.DisableLogging();
                Assert.Equal(0, _registryService.GetValue(RegistryHive.LocalMachine, keyPath, valueName));
                Assert.False(handler.IsLoggingEnabled);
            }
        }

        [Fact]
        public void PnpUtilListingBecomesDriversAndABlockWithoutPublishedNameIsSkipped()
        {
            // Three blocks separated by blank lines: a full one, one without a Published Name line
            // that must be dropped, and a short one whose missing fields stay null.
            var output = string.Join("\r\n",
                "Microsoft PnP Utility",
                "",
                "Published Name:     oem3.inf",
                "Original Name:      intcaudiobus.inf",
                "Provider Name:      Intel(R) Corporation",
                "Class Name:         System devices",
                "Class GUID:         {4d36e97d-e325-11ce-bfc1-08002be10318}",
                "Driver Version:     09/17/2019 10.24.0.3447",
                "Signer Name:        Microsoft Windows Hardware Compatibility Publisher",
                "",
                "Original Name:      broken.inf",
                "garbage line",
                "",
                "Published Name:     oem7.inf",
                "Original Name:      intcmvaext.inf",
                "");

            var drivers = new PnpUtilOutputToDriverParser().Parse(output).ToArray();

            // Only the two blocks with a Published Name survive, in input order, and the dropped
            // block's Original Name must not end up in a neighbour.
            Assert.Equal(new[] { "oem3.inf", "oem7.inf" }, drivers.Select(x => x.PublishedName));
            Assert.Equal("intcaudiobus.inf", drivers[0].OriginalName);
            Assert.Equal("Intel(R) Corporation", drivers[0].ProviderName);
            Assert.Equal("System devices", drivers[0].ClassName);
            Assert.Equal("{4d36e97d-e325-11ce-bfc1-08002be10318}", drivers[0].ClassGuid);
            Assert.Equal("09/17/2019 10.24.0.3447", drivers[0].DriverVersion);
            Assert.Equal("Microsoft Windows Hardware Compatibility Publisher", drivers[0].SignerName);
            Assert.Equal("intcmvaext.inf", drivers[1].OriginalName);
            Assert.Null(drivers[1].ProviderName);
        }

        [Fact]
        public void ZipServiceZipsAFolderAndReplacesAnOldZip()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var zipPath = folder + ".zip";
            try
            {
                Directory.CreateDirectory(Path.Combine(folder, "sub"));
                File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
                File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "b");
                // A stale non-zip file already sits at the zip path; ZipDirectory has to replace
                // it, or the extraction below would throw.
                File.WriteAllText(zipPath, "old");

                new ZipService().ZipDirectory(folder, zipPath);

                // The sub folder's file must come back under its relative path, so the archive
                // keeps the folder structure.
                ZipFile.ExtractToDirectory(zipPath, folder + "_unzipped");
                Assert.Equal("a", File.ReadAllText(Path.Combine(folder + "_unzipped", "a.txt")));
                Assert.Equal("b", File.ReadAllText(Path.Combine(folder + "_unzipped", "sub", "b.txt")));
            }
            finally
            {
                Directory.Delete(folder, true);
                Directory.Delete(folder + "_unzipped", true);
                File.Delete(zipPath);
            }
        }

        [Fact]
        public void PrivacySettingsAreReadAndWrittenPerSettingAndPerApp()
        {
            var service = new PrivacySettingsService(_registryService);
            // Every PrivacySetting member is covered, in the order Enum.GetValues returns them (by
            // underlying value), which the TakeWhile check below relies on.
            var settings = (PrivacySetting[])Enum.GetValues(typeof(PrivacySetting));
            const string appOne = MvaConsts.MvaApplicationOnePackageFamilyName;
            const string appTwo = MvaConsts.MvaApplicationTwoPackageFamilyName;

            // Start with every setting denied for both apps so the loop below sees only its own
            // changes.
            foreach (var setting in settings)
            {
                service.SetAllowed(setting, false, appOne);
                service.SetAllowed(setting, false, appTwo);
            }

            foreach (var setting in settings)
            {
                // Each setting is its own value: allowing one leaves the later ones denied.
                service.SetAllowed(setting, true, appOne);
                // Example: when the loop reaches the third setting, the expected sequence is the
                // first three settings, and IsAllowed must be true for exactly those for appOne.
                Assert.Equal(settings.TakeWhile(x => x != setting).Concat(new[] { setting }), settings.Where(x => service.IsAllowed(x, appOne)));
            }

            // AllowAppsToUseVoiceActivation reads as allowed for appTwo although it was denied for
            // it, because allowing it for appOne counts for every app; the microphone setting
            // stays per app, yet the machine-wide consent store is left at allow.
            Assert.False(service.IsAllowed(PrivacySetting.AllowAppMicrophonePrivacyAccess, appTwo));
            Assert.False(service.IsAllowed(PrivacySetting.AppVoiceActivation, appTwo));
            Assert.False(service.IsAllowed(PrivacySetting.AppVoiceActivationWhenDeviceIsLocked, appTwo));
            Assert.True(service.IsAllowed(PrivacySetting.AllowAppsToUseVoiceActivation, appTwo));
            Assert.Equal(MvaConsts.ConsentAllow, _registryService.GetValue(RegistryHive.LocalMachine, MvaConsts.MicrophoneConsentStoreKeyPath, MvaConsts.ConsentValueName));
        }
    }
}
