/*
 * Binds a service name to the controller so that callers act on one service. Each member asks the
 * controller again, so nothing is cached and Status reflects the system at the time of the call.
 */
using System;
using System.ServiceProcess;

namespace MvaAppNetFrameworkShared.Services.WindowsServices
{
    public class WindowsService : IWindowsService
    {
        #region Private members

        private readonly IWindowsServiceController _windowsServiceController;

        #endregion

        #region Constructors

        public WindowsService(string serviceName, IWindowsServiceController windowsServiceController)
        {
            ServiceName = serviceName;
            _windowsServiceController = windowsServiceController;
        }

        #endregion

        #region IWindowsService members

        public string ServiceName { get; private set; }

        public ServiceControllerStatus Status => _windowsServiceController.GetStatus(ServiceName);

        public void Start(TimeSpan timeout) => _windowsServiceController.Start(ServiceName, timeout);

        public void Stop(TimeSpan timeout) => _windowsServiceController.Stop(ServiceName, timeout);

        public void Restart(TimeSpan timeout)
        {
            // Status is read once, and a service in any other state, such as StartPending or
            // Paused, is stopped first. Stop and Start may each wait up to the full timeout, so
            // Restart can take up to twice as long.
            if (Status != ServiceControllerStatus.Stopped)
            {
                Stop(timeout);
            }

            Start(timeout);
        }

        #endregion
    }
}
