/*
 * Holds parsed INF documents for the three driver bundles; Load receives the IDriverRepository
 * holding those bundles.
 */
using Interfaces.Core.Driver;

namespace Interfaces.Core.Inf
{
    public interface IInfRepository
    {
        IInfDocument HsaExtensionInfDocument { get; }
        IInfDocument HsaComponentInfDocument { get; }
        IInfDocument VmdInfDocument { get; }
        void Load(IDriverRepository driverBundles);
    }
}
