using System;
using System.IO;
using Interfaces.Core.SystemApi;
using Interfaces.SetupProcedures;
using SetupRST.Tools;
using SetupRST.Tools.Driver;
using SetupRST.Tools.EmbeddedResource;
using SetupRST.Tools.Inf;
using SetupRST.Tools.Platform;
using SetupRST.Tools.SystemApi;
using Xunit;

namespace Pelravel.Tests.SetupRST
{
    public class PlatformConfigurationTests
    {
        [Fact]
        public void ComparesTheInstalledVersionInTheRegistryWithTheKitVersion()
        {
            var registry = new RegistryApi();
            // saved is null when no value exists, and in that case nothing is written back.
            var saved = registry.GetValue(RegistryRootKeyName.LocalMachine, PlatformConfiguration.InstalledVersionKey, PlatformConfiguration.InstalledVersionValue);
            try
            {
                DeleteInstalledVersion();
                Assert.Equal(VersionChange.Clean, Detect(registry));

                SetInstalledVersion(registry, "1.4.0.0");
                Assert.Equal(VersionChange.Upgrade, Detect(registry));

                SetInstalledVersion(registry, "2.1.0.0");
                Assert.Equal(VersionChange.Downgrade, Detect(registry));
            }
            finally
            {
                DeleteInstalledVersion();
                if(saved != null)
                {
                    SetInstalledVersion(registry, saved);
                }
            }
        }

        private static VersionChange Detect(RegistryApi registry)
        {
            var fileSystem = new FileSystem();
            var drivers = new DriverRepository(new EmbeddedResourceExtractor(typeof(DriverRepository).Assembly), fileSystem);
            // Each call gets a new random directory, which is disposed once the version change has
            // been read.
            using(var workDirectory = new SecureDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), fileSystem))
            {
                var platform = new PlatformConfiguration(drivers, new InfRepository(new InfParser(fileSystem), fileSystem), workDirectory,
                    new NoPnpDevices(), registry, new Version(2, 0, 0, 0));
                // VersionChange is read only after detection has run.
                platform.DetectPlatformConfiguration();
                return platform.VersionChange;
            }
        }

        private static void SetInstalledVersion(RegistryApi registry, object version)
        {
            registry.SetValue(RegistryRootKeyName.LocalMachine, PlatformConfiguration.InstalledVersionKey, PlatformConfiguration.InstalledVersionValue, version);
        }

        private static void DeleteInstalledVersion()
        {
            using(var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PlatformConfiguration.InstalledVersionKey, true))
            {
                // DeleteValue with false does not throw when the value is absent, and the null
                // check covers a missing key.
                key?.DeleteValue(PlatformConfiguration.InstalledVersionValue, false);
            }
        }
    }
}
