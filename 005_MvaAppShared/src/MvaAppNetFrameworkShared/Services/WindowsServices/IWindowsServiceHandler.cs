using System;
using MvaAppNetFrameworkShared.Event;

namespace MvaAppNetFrameworkShared.Services.WindowsServices
{
    public interface IWindowsServiceHandler
    {
        string ServiceFriendlyName { get; }

        bool IsServiceAvailable { get; }

        /// <summary>
        /// Null when the service is not available.
        /// </summary>
        IWindowsService Service { get; }

        event EventHandler<WindowsServiceStatusChangedEventArgs> ServiceStatusChanged;
    }
}
