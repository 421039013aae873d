using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Interfaces.Core;
using SetupRST.Tools;
using SetupRST.Tools.Driver;
using SetupRST.Tools.EmbeddedResource;
using SetupRST.Tools.Inf;
using SetupRST.Tools.Platform;
using SetupRST.Tools.SetupProcedures;
using SetupRST.Tools.SystemApi;
using Xunit;

namespace Pelravel.Tests.SetupRST
{
    public class SetupModelTests : IDisposable
    {
        private readonly FileSystem _fileSystem = new FileSystem();
        private readonly SecureDirectory _workDirectory;
        private readonly DriverRepository _drivers;
        private readonly SetupModel _model;

        public SetupModelTests()
        {
            var version = new Version(2, 0, 0, 0);
            var registry = new RegistryApi();
            var hardware = new NoPnpDevices();
            var infs = new InfRepository(new InfParser(_fileSystem), _fileSystem);
            _workDirectory = new SecureDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), _fileSystem);
            var installer = new DriverInstaller(new NativeDriverInstaller());
            _drivers = new DriverRepository(new EmbeddedResourceExtractor(typeof(DriverRepository).Assembly), _fileSystem);
            _model = new SetupModel(
                new BaseSetupProcedure(_drivers, infs, _workDirectory, hardware, installer, installer, registry, version),
                new ExtractDriversSetupProcedure(_drivers, _fileSystem),
                new PlatformConfiguration(_drivers, infs, _workDirectory, hardware, registry, version));
        }

        public void Dispose()
        {
            _workDirectory.Dispose();
        }

        [Fact]
        public async Task ExtractDriversModeExtractsTheBundlesWithTheirInfsAndProgressEndsAt100()
        {
            var destination = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var progress = new List<int>();
            _model.ProgressChanged += (sender, value) => progress.Add(value);

            var result = await _model.RunSetup(new SetupConfig { ConfiguredMode = SetupMode.ExtractDrivers, ExtractDriversRootPath = destination });

            Assert.True(result.IsSuccessful);
            Assert.False(result.NeedReboot);
            Assert.Empty(result.Errors);
            Assert.Equal(100, progress.Last());
            Assert.Equal(progress.OrderBy(value => value), progress);
            var infs = new InfRepository(new InfParser(_fileSystem), _fileSystem);
            infs.Load(_drivers);
            Assert.Equal(Path.Combine(destination, "VmdDriver", "VmdDriver.inf"), infs.VmdInfDocument.Path);
            Assert.NotEmpty(infs.VmdInfDocument.DeviceIds);
            Assert.Equal("Extension", infs.HsaExtensionInfDocument.ClassName);
            Assert.Equal("SoftwareComponent", infs.HsaComponentInfDocument.ClassName);
            Directory.Delete(destination, true);
        }

        [Fact]
        public async Task AnUnexpectedModeOrAnUnscheduledBaseDriverFailsWithItsCode()
        {
            var help = await _model.RunSetup(new SetupConfig { ConfiguredMode = SetupMode.Help });
            Assert.False(help.IsSuccessful);
            Assert.Equal(new[] { InternalErrorCode.SetupProcedure_UnexpectedSetupMode }, help.Errors.ToArray());

            var noDriver = await _model.RunSetup(new SetupConfig { ConfiguredMode = SetupMode.VmdComponents, IsBaseDriverInstallationScheduled = false });
            Assert.Equal(new[] { InternalErrorCode.SetupProcedure_BaseDriverNotSelected }, noDriver.Errors.ToArray());
        }
    }
}
