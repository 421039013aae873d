/*
 * Exposes three driver bundles and extracts a bundle into an ISecureDirectory, in blocking and
 * asynchronous forms; LoadBundles also receives that secure directory.
 */
using System.Threading.Tasks;

namespace Interfaces.Core.Driver
{
    public interface IDriverRepository
    {
        IDriverBundle HsaExtension { get; }
        IDriverBundle HsaComponent { get; }
        IDriverBundle VmdDriver { get; }

        void LoadBundles(ISecureDirectory secureDirectory);

        Task ExtractDriverPackageAsync(IDriverBundle driverPackage, ISecureDirectory secureDir);

        void ExtractDriverPackage(IDriverBundle driverPackage, ISecureDirectory secureDir);
    }
}
