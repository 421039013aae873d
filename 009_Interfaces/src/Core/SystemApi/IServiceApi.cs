/*
 * Service queries: IServiceController lists services, each with a name and a status, and
 * IServiceApi answers whether one specific service is running.
 */
using System.Collections.Generic;
using System.ServiceProcess;

namespace Interfaces.Core.SystemApi
{
    public interface IServiceController
    {
        IEnumerable<IService> GetServices();
    }

    public interface IService
    {
        string ServiceName { get; }
        ServiceControllerStatus Status { get; }
    }

    public interface IServiceApi
    {
        bool IsPinningServiceRunning();
    }

}
