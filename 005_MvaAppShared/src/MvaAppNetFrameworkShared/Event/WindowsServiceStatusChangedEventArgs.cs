/*
 * Carries a Windows service's new ServiceControllerStatus to handlers; only the constructor sets
 * Status.
 */
using System;
using System.ServiceProcess;

namespace MvaAppNetFrameworkShared.Event
{
    public class WindowsServiceStatusChangedEventArgs : EventArgs
    {
        public WindowsServiceStatusChangedEventArgs(ServiceControllerStatus status)
        {
            Status = status;
        }

        public ServiceControllerStatus Status { get; private set; }
    }
}
