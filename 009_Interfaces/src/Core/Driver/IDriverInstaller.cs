/*
 * Installs the driver a parsed INF document describes and reports success as a bool.
 */
using System.Threading.Tasks;

namespace Interfaces.Core.Driver
{
    public interface IDriverInstaller
    {
        Task<bool> InstallDriverAsync(Inf.IInfDocument infDocument, bool forceOnDevice);
    }
}
