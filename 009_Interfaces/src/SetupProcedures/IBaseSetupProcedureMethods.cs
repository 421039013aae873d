/*
 * The steps a base setup run is built from: installing a driver, the battery registry setting,
 * injecting the driver into recovery partitions, installing Hsa components and extensions, and
 * recording the installed version. Most steps come in pairs: the Try form returns an ISetupResult
 * carrying error codes, while the plain form returns a bool or nothing. Steps that take a long
 * time accept an IProgress<int>.
 */
using Interfaces.Core.Inf;
using System;
using System.Threading.Tasks;

namespace Interfaces.SetupProcedures
{
    public interface IBaseSetupProcedureMethods
    {
        Task<ISetupResult> TryInstallDriver(IInfDocument infDocument, IProgress<int> progress, bool forceOnDevice, bool checkDeviceExist);

        Task<bool> InstallDriver(IInfDocument infDocument, IProgress<int> progress, bool forceOnDevice, bool checkDeviceExists);

        Task<ISetupResult> TrySetSystemOnBatteryRegistry(IInfDocument infDocument);

        Task SetSystemOnBatteryRegistry(IInfDocument infDocument);

        Task<ISetupResult> TryInjectDriver(IInfDocument infDocument, IProgress<int> injectionProgress);

        Task InjectDriver(IInfDocument infDocument, IProgress<int> injectionProgress);

        Task<ISetupResult> TryInstallHsaComponent(IInfDocument hsaComponentInfDoc, IProgress<int> progress);

        Task<ISetupResult> TryInstallHsaExtension(IInfDocument hsaExtensionInfDoc, IProgress<int> progress);

        Task SetInstalledVersionRegistry();
    }
}
