/*
 * Wraps System.ServiceProcess.ServiceController, making a new controller for each call and
 * disposing it before the call returns, so no handle outlives a call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;

namespace MvaAppNetFrameworkShared.Services.WindowsServices
{
    public class WindowsServiceController : IWindowsServiceController
    {
        #region IWindowsServiceController members

        public IEnumerable<string> GetServiceNames()
        {
            // ToArray runs the projection now, so each controller is disposed right after its name
            // is read instead of when the caller enumerates.
            return ServiceController.GetServices().Select(x =>
            {
                using (x)
                {
                    return x.ServiceName;
                }
            }).ToArray();
        }

        public ServiceControllerStatus GetStatus(string serviceName)
        {
            using (var serviceController = new ServiceController(serviceName))
            {
                return serviceController.Status;
            }
        }

        public void Start(string serviceName, TimeSpan timeout)
        {
            using (var serviceController = new ServiceController(serviceName))
            {
                serviceController.Start();
                // The wait returns as soon as Running is reached and throws
                // System.ServiceProcess.TimeoutException when the timeout passes first.
                serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
        }

        public void Stop(string serviceName, TimeSpan timeout)
        {
            using (var serviceController = new ServiceController(serviceName))
            {
                serviceController.Stop();
                // As in Start, the wait ends early once Stopped is reached and throws on timeout.
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }
        }

        #endregion
    }
}
