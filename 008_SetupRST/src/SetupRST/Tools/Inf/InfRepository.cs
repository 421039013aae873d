/*
 * Parses the INF file of each of the three driver bundles into its own document and exposes the
 * three documents. Load needs every bundle already extracted.
 */
using Interfaces.Core;
using Interfaces.Core.Driver;
using Interfaces.Core.Inf;
using Interfaces.Core.SystemApi;

namespace SetupRST.Tools.Inf
{
    /// <summary>
    /// Parses &lt;bundle path&gt;/&lt;bundle name&gt;.inf of each extracted bundle.
    /// </summary>
    public class InfRepository : IInfRepository
    {
        private readonly IInfParser _parser;
        private readonly IFileSystem _fileSystem;

        public InfRepository(IInfParser parser, IFileSystem fileSystem)
        {
            _parser = parser;
            _fileSystem = fileSystem;
        }

        public IInfDocument HsaExtensionInfDocument { get; private set; }
        public IInfDocument HsaComponentInfDocument { get; private set; }
        public IInfDocument VmdInfDocument { get; private set; }

        /// <summary>
        /// Loads in this order; a missing or bad bundle throws, and documents loaded before it stay
        /// assigned.
        /// </summary>
        public void Load(IDriverRepository driverBundles)
        {
            VmdInfDocument = LoadDocument(driverBundles.VmdDriver);
            HsaExtensionInfDocument = LoadDocument(driverBundles.HsaExtension);
            HsaComponentInfDocument = LoadDocument(driverBundles.HsaComponent);
        }

        private IInfDocument LoadDocument(IDriverBundle bundle)
        {
            // Without a Path there is no directory to read the INF from.
            if(!bundle.IsExtracted)
            {
                throw new SetupException(InternalErrorCode.Setup_DriverNotExtracted);
            }

            // For Path C:\work\VmdDriver this reads C:\work\VmdDriver\VmdDriver.inf into a new
            // document, so reloading replaces rather than refills.
            return _parser.Parse(_fileSystem.Path.Combine(bundle.Path, bundle.Name + ".inf"), new InfDocument(bundle.Name));
        }
    }
}
