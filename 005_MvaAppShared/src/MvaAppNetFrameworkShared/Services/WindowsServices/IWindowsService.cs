using System;
using System.ServiceProcess;

namespace MvaAppNetFrameworkShared.Services.WindowsServices
{
    public interface IWindowsService
    {
        string ServiceName { get; }

        ServiceControllerStatus Status { get; }

        /// <summary>
        /// Throws System.ServiceProcess.TimeoutException when the service is not running within
        /// timeout.
        /// </summary>
        void Start(TimeSpan timeout);

        void Stop(TimeSpan timeout);

        /// <summary>
        /// Stops the service unless it is stopped, then starts it; timeout applies to each step.
        /// </summary>
        void Restart(TimeSpan timeout);
    }
}
