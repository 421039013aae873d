using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace MvaAppNetFrameworkShared.Services.WindowsServices
{
    /// <summary>
    /// The OS layer for Windows services. It keeps no per-service state.
    /// </summary>
    public interface IWindowsServiceController
    {
        IEnumerable<string> GetServiceNames();

        ServiceControllerStatus GetStatus(string serviceName);

        /// <summary>
        /// Starts the service and waits up to timeout for it to run.
        /// </summary>
        void Start(string serviceName, TimeSpan timeout);

        /// <summary>
        /// Stops the service and waits up to timeout for it to stop.
        /// </summary>
        void Stop(string serviceName, TimeSpan timeout);
    }
}
