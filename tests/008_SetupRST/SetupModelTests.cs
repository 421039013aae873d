/*
 * Builds a SetupModel from real driver, INF, registry and logger parts with no PnP devices. It
 * checks that RunSetup reports an unexpected mode, and an unscheduled base driver, as failures
 * carrying exactly one error code each. xUnit creates a new instance for every test, so the
 * constructor sets up a fresh work directory and logger and Dispose releases them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Interfaces.Core;
using SetupRST.Tools;
using SetupRST.Tools.Driver;
using SetupRST.Tools.EmbeddedResource;
using SetupRST.Tools.Inf;
using SetupRST.Tools.Logging;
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
        private readonly Logger _logger;
        private readonly SetupModel _model;

        public SetupModelTests()
        {
            var version = new Version(2, 0, 0, 0);
            var registry = new RegistryApi();
            var hardware = new NoPnpDevices();
            var infs = new InfRepository(new InfParser(_fileSystem), _fileSystem);
            // A random directory under the temp path; the logger created below writes its log
            // inside it.
            _workDirectory = new SecureDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), _fileSystem);
            // The same installer is handed to BaseSetupProcedure for both of its installer
            // parameters.
            var installer = new DriverInstaller(new NativeDriverInstaller());
            _drivers = new DriverRepository(new EmbeddedResourceExtractor(typeof(DriverRepository).Assembly), _fileSystem);
            // The limit of 1 << 20, or 1,048,576 bytes, is far above what this short run writes.
            _logger = new Logger(new LoggerConfig { LogDirPath = _workDirectory.SecurePath, LogFileName = "setup.log", ArchiveFileName = "setup.old.log", ArchiveAboveSize = 1 << 20 },
                new ObjectDecoder(), new LogEntryFormatter(new[] { LogOutputField.MESSAGE }), _fileSystem, path => new SecureDirectory(path, _fileSystem));
            _model = new SetupModel(
                new BaseSetupProcedure(_drivers, infs, _workDirectory, hardware, installer, installer, registry, version, _logger),
                new ExtractDriversSetupProcedure(_drivers, _fileSystem),
                new PlatformConfiguration(_drivers, infs, _workDirectory, hardware, registry, version), _logger);
        }

        public void Dispose()
        {
            // The logger is disposed before the work directory that holds its log file.
            _logger.Dispose();
            _workDirectory.Dispose();
        }

        [Fact]
        public async Task AnUnexpectedModeOrAnUnscheduledBaseDriverFailsWithItsCode()
        {
            var help = await _model.RunSetup(new SetupConfig { ConfiguredMode = SetupMode.Help });
            Assert.False(help.IsSuccessful);
            // Help mode fails with UnexpectedSetupMode as its only error.
            Assert.Equal(new[] { InternalErrorCode.SetupProcedure_UnexpectedSetupMode }, help.Errors.ToArray());

            // VmdComponents is an accepted mode, but without the base driver scheduled the run
            // fails with BaseDriverNotSelected alone.
            var noDriver = await _model.RunSetup(new SetupConfig { ConfiguredMode = SetupMode.VmdComponents, IsBaseDriverInstallationScheduled = false });
            Assert.Equal(new[] { InternalErrorCode.SetupProcedure_BaseDriverNotSelected }, noDriver.Errors.ToArray());
        }
    }
}
