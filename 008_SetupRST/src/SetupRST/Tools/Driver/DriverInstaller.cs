using System.Threading.Tasks;
using Interfaces.Core;
using Interfaces.Core.Driver;
using Interfaces.Core.Inf;
using Interfaces.Core.SystemApi;

namespace SetupRST.Tools.Driver
{
    /// <summary>
    /// Installs the INF's package through the native installer and records when Windows asks for a
    /// reboot, so the procedure can report it.
    /// </summary>
    public class DriverInstaller : IDriverInstaller, IRebootPendingApi
    {
        private readonly INativeDriverInstaller _nativeDriverInstaller;

        public DriverInstaller(INativeDriverInstaller nativeDriverInstaller)
        {
            _nativeDriverInstaller = nativeDriverInstaller;
        }

        public bool IsRebootPending { get; set; }

        public Task<bool> InstallDriverAsync(IInfDocument infDocument, bool forceOnDevice)
        {
            return Task.Run(() =>
            {
                var status = _nativeDriverInstaller.InstallDriver(infDocument.Path, forceOnDevice, out var needReboot);
                IsRebootPending |= needReboot;
                return status == (int)WindowsError.SUCCESS;
            });
        }
    }
}
