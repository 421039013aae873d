using System;
using System.Threading.Tasks;
using Interfaces.Core.Driver;
using Interfaces.Core.SystemApi;
using Interfaces.SetupProcedures;

namespace SetupRST.Tools.SetupProcedures
{
    /// <summary>
    /// Extracts the three bundles to DestinationRootDirectory/&lt;bundle name&gt; without installing them.
    /// </summary>
    public class ExtractDriversSetupProcedure : IExtractDriversSetupProcedure
    {
        private readonly IDriverRepository _driverRepository;
        private readonly IFileSystem _fileSystem;

        public ExtractDriversSetupProcedure(IDriverRepository driverRepository, IFileSystem fileSystem)
        {
            _driverRepository = driverRepository;
            _fileSystem = fileSystem;
        }

        public string DestinationRootDirectory { get; set; }

        /// <summary>
        /// Reports 33, 66 and 100, from integer division of (i + 1) * 100 by 3.
        /// </summary>
        public async Task<ISetupResult> RunSetup(IProgress<int> progress)
        {
            try
            {
                // Not disposed: disposing would delete the extracted drivers.
                var destination = new SecureDirectory(DestinationRootDirectory, _fileSystem);
                // Extracted one at a time in this order. A SetupException stops at the failing
                // bundle and leaves the earlier ones in place.
                var bundles = new[] { _driverRepository.VmdDriver, _driverRepository.HsaExtension, _driverRepository.HsaComponent };
                for(var i = 0; i < bundles.Length; ++i)
                {
                    await _driverRepository.ExtractDriverPackageAsync(bundles[i], destination);
                    progress.Report((i + 1) * 100 / bundles.Length);
                }
            }
            catch(SetupException ex)
            {
                // Only SetupException becomes a failure result, and it is not logged here; other
                // exceptions propagate.
                return SetupResult.Failure(ex.ErrorCode);
            }

            return new SetupResult(true, false);
        }
    }
}
