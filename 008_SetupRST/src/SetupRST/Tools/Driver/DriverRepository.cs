/*
 * Extracts three driver bundles, embedded as zip resources, into a secure directory and records
 * where each one landed. Each DriverBundle derives its zip file name and its resource name from
 * its bundle name. ExtractDriverPackage copies the resource to a zip under SecurePath, unpacks it
 * into a folder named after the bundle, deletes the zip and only then sets the bundle's Path.
 * IsExtracted follows from Path.
 */
using System;
using System.Threading.Tasks;
using Interfaces.Core;
using Interfaces.Core.Driver;
using Interfaces.Core.EmbeddedResource;
using Interfaces.Core.SystemApi;
using SetupRST.Tools.EmbeddedResource;

namespace SetupRST.Tools.Driver
{
    /// <summary>
    /// The three bundles are zips embedded in this library as "SetupRST.Tools.Drivers.&lt;Name&gt;.zip"
    /// (built from Drivers/&lt;Name&gt;); each holds &lt;Name&gt;.inf and is extracted to
    /// &lt;directory&gt;/&lt;Name&gt;.
    /// </summary>
    public class DriverRepository : IDriverRepository
    {
        private readonly IEmbeddedResourceExtractor _extractor;
        private readonly IFileSystem _fileSystem;

        public DriverRepository(IEmbeddedResourceExtractor extractor, IFileSystem fileSystem)
        {
            _extractor = extractor;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Created once per repository; these same instances carry Path to other code after
        /// LoadBundles.
        /// </summary>
        public IDriverBundle HsaExtension { get; } = new DriverBundle("HsaExtension");
        public IDriverBundle HsaComponent { get; } = new DriverBundle("HsaComponent");
        public IDriverBundle VmdDriver { get; } = new DriverBundle("VmdDriver");

        public void LoadBundles(ISecureDirectory secureDirectory)
        {
            // Extracts in this order; the first failure throws and ends the loop, and bundles
            // already extracted keep their Path.
            foreach(var bundle in new[] { VmdDriver, HsaExtension, HsaComponent })
            {
                ExtractDriverPackage(bundle, secureDirectory);
            }
        }

        public Task ExtractDriverPackageAsync(IDriverBundle driverPackage, ISecureDirectory secureDir)
        {
            return Task.Run(() => ExtractDriverPackage(driverPackage, secureDir));
        }

        public void ExtractDriverPackage(IDriverBundle driverPackage, ISecureDirectory secureDir)
        {
            try
            {
                // For a SecurePath of C:\work and the VmdDriver bundle this gives
                // C:\work\VmdDriver.zip, and the next line gives C:\work\VmdDriver.
                var zipPath = _fileSystem.Path.Combine(secureDir.SecurePath, driverPackage.ZipFileName);
                var path = _fileSystem.Path.Combine(secureDir.SecurePath, driverPackage.Name);
                _extractor.ExtractToFile(driverPackage.EmbeddedResource, zipPath);
                _fileSystem.File.ExtractFromZip(zipPath, path);
                _fileSystem.File.Delete(zipPath);
                // Set last, so a bundle whose extraction or zip deletion threw stays not
                // extracted.
                driverPackage.Path = path;
            }
            catch(Exception ex)
            {
                // Every failure is wrapped under one code with the cause kept as the inner
                // exception, a SetupException from the extractor included.
                throw new SetupException(InternalErrorCode.DriverRepository_DriverExtractFailed, ex);
            }
        }
    }

    public class DriverBundle : IDriverBundle
    {
        public DriverBundle(string name)
        {
            Name = name;
            ZipFileName = name + ".zip";
            // For "VmdDriver" this gives "SetupRST.Tools.Drivers.VmdDriver.zip", which must match
            // a manifest resource name exactly or the extractor throws.
            EmbeddedResource = new EmbeddedResourceEntry("SetupRST.Tools.Drivers." + ZipFileName);
        }

        public IEmbeddedResource EmbeddedResource { get; }
        public string Name { get; set; }
        public string ZipFileName { get; set; }
        /// <summary>
        /// Set by the repository once the bundle is extracted there.
        /// </summary>
        public string Path { get; set; }
        public bool IsExtracted => Path != null;
    }
}
