using System;
using System.Linq;
using System.ServiceProcess;
using Interfaces.Core.SystemApi;

namespace SetupRST.Tools.SystemApi
{
    /// <summary>
    /// Looks the pinning service up among the installed services by the name it is given.
    /// </summary>
    public class ServiceApi : IServiceApi
    {
        private readonly string _pinningServiceName;

        public ServiceApi(string pinningServiceName)
        {
            _pinningServiceName = pinningServiceName;
        }

        public bool IsPinningServiceRunning()
        {
            return ServiceController.GetServices().Any(service =>
                string.Equals(service.ServiceName, _pinningServiceName, StringComparison.OrdinalIgnoreCase)
                && service.Status == ServiceControllerStatus.Running);
        }
    }
}
