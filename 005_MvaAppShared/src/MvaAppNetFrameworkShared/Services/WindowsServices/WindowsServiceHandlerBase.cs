/*
 * Holds the lookup and status watch that service handlers share. A subclass says how to find the
 * service's name, and the base caches a WindowsService for it. A loop started by the constructor
 * waits one polling interval, then compares the service's status with the last one seen. Any
 * failure in a pass clears the cached service, so the next pass looks it up again.
 */
using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using MvaAppNetFrameworkShared.Event;
using MvaAppShared;
using MvaAppShared.Helpers;

namespace MvaAppNetFrameworkShared.Services.WindowsServices
{
    /// <summary>
    /// Finds the service by name and polls its status, raising ServiceStatusChanged on every
    /// change.
    /// </summary>
    public abstract class WindowsServiceHandlerBase : IWindowsServiceHandler
    {
        #region Private members

        private readonly ITaskService _taskService;
        private IWindowsService _service;
        /// <summary>
        /// Null until the first status is read, so the first successful poll raises the event. It
        /// is kept when the service is lost, so a service that comes back in the same state raises
        /// nothing.
        /// </summary>
        private ServiceControllerStatus? _lastStatus;

        #endregion

        #region Protected members

        protected readonly IWindowsServiceController _windowsServiceController;

        /// <summary>
        /// The installed service's name; null when it is not installed.
        /// </summary>
        protected abstract string findServiceName();

        #endregion

        #region Constructors

        protected WindowsServiceHandlerBase(IWindowsServiceController windowsServiceController, ITaskService taskService)
        {
            _windowsServiceController = windowsServiceController;
            _taskService = taskService;
            // The task is discarded and runs for the object's lifetime; the loop's first step is
            // the delay.
            _ = watchServiceStatusLoopAsync();
        }

        #endregion

        #region IWindowsServiceHandler members

        public abstract string ServiceFriendlyName { get; }

        public bool IsServiceAvailable => Service != null;

        public IWindowsService Service
        {
            get
            {
                // A null result is not cached, so while the service is missing every read of
                // Service or IsServiceAvailable calls findServiceName again.
                if (_service == null)
                {
                    var serviceName = findServiceName();
                    _service = serviceName == null ? null : new WindowsService(serviceName, _windowsServiceController);
                }

                return _service;
            }
        }

        public event EventHandler<WindowsServiceStatusChangedEventArgs> ServiceStatusChanged;

        #endregion

        #region Private methods

        private async Task watchServiceStatusLoopAsync()
        {
            while (true)
            {
                await _taskService.Delay(MvaConsts.ServiceStatusPollingIntervalMs);
                try
                {
                    if (!IsServiceAvailable)
                    {
                        // continue still passes through the delay at the top, so a missing service
                        // is checked once per interval.
                        continue;
                    }

                    var status = Service.Status;
                    // e.g. Stopped, then StartPending, then Running on successive polls raise
                    // three events; states that come and go between two polls are never seen.
                    if (status != _lastStatus)
                    {
                        _lastStatus = status;
                        // A handler that throws lands in the catch below and clears the cached
                        // service.
                        ServiceStatusChanged?.Invoke(this, new WindowsServiceStatusChangedEventArgs(status));
                    }
                }
                catch (Exception)
                {
                    // The service may have been removed (and created again): look it up again next time.
                    _service = null;
                }
            }
        }

        #endregion
    }
}
